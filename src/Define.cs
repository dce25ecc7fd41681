/// <summary>
/// Grade indexes into CafeManager.gradeMinScores.
/// </summary>
public class Define
{
	public enum COFFEEGRADE { S, A, B, C, D, E }
}
