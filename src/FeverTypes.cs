/// <summary>
/// Indexes into ColoredPaperManager.listBar: the three fever bars, then NORMAL, the last entry.
/// </summary>
public enum FEVERTYPE { ONE = 0, TWO = 1, THREE = 2, NORMAL = 4 }

/// <summary>
/// Indexes into ColoredPaperManager.listEffectStar.
/// </summary>
public enum EFFECTSTARTYPE { ONE, TWO, THREE, FOUR, FIVE, SIX }
