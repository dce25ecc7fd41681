/// <summary>
/// Monster colours of VirusKill; RED, YELLOW and BLUE are the values of Random.Range(0, 3).
/// </summary>
public class GameData
{
	public enum FruitType { RED, YELLOW, BLUE, KING }
}
