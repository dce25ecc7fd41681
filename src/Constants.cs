/*
 * Shared string keys and integer codes used across the game's screens. The top-level strings are
 * prefixes for localization keys. PlayerPrefKeys holds the storage key names for settings and
 * per-stage results, and the integer constants tag the play mode and how a stage is scored. Every
 * member is static or const, so callers never create an instance.
 */
using UnityEngine;


public class Constants  {
	
	/// <summary>
	/// Prefix keys: screens append a two-digit stage number, so stage 3 looks up GameTitle03.
	/// </summary>
	public static readonly string GAME_TITLE = "GameTitle";
	public static readonly string GAME_SIMPLE_DESC = "GameSimpleDesc";
	public static readonly string GAME_DESC = "GameDesc";
	/// <summary>
	/// Holds the same text as GAME_SIMPLE_DESC; ExplainSceneManager builds the short description
	/// key from this one, e.g. GameSimpleDesc03 for stage 3.
	/// </summary>
	public static readonly string GAME_SIMPLEDESC = "GameSimpleDesc";
	public static readonly string STAGE_TITLE = "StageTitle";
	
	/// <summary>
	/// Key names for stored settings and per-stage results; FreeModeStageSelector reads the
	/// GAME_GRADE keys through UserDataManager.GetIntFromPlayerPrefs to pick each stage's grade
	/// sprite.
	/// </summary>
	public class PlayerPrefKeys
	{
		public static readonly string MusicVolume="MusicVolume";
		public static readonly string SfxVolume ="SfxVolume";
		public static readonly string CURRENT_STAGE = "CurrentStages";
		public static readonly string TOTAL_GAME_SCORE = "TotalGameScore";
		

		public static readonly string GAME_01 ="Game01";
		public static readonly string GAME_02 ="Game02";
		public static readonly string GAME_03 ="Game03";
		public static readonly string GAME_04 ="Game04";
		public static readonly string GAME_05 ="Game05";
		public static readonly string GAME_06 ="Game06";
		public static readonly string GAME_07 ="Game07";
		public static readonly string GAME_08 ="Game08";
		public static readonly string GAME_09 ="Game09";
		public static readonly string GAME_10 ="Game10";
		
		public static readonly string GAME_GRADE_01 = "Game_Grade01";
		public static readonly string GAME_GRADE_02 = "Game_Grade02";
		public static readonly string GAME_GRADE_03 = "Game_Grade03";
		public static readonly string GAME_GRADE_04 = "Game_Grade04";
		public static readonly string GAME_GRADE_05 = "Game_Grade05";
		public static readonly string GAME_GRADE_06 = "Game_Grade06";
		public static readonly string GAME_GRADE_07 = "Game_Grade07";
		public static readonly string GAME_GRADE_08 = "Game_Grade08";
		public static readonly string GAME_GRADE_09 = "Game_Grade09";
		public static readonly string GAME_GRADE_10 = "Game_Grade10";
		public static readonly string NEXT_GAME_STAGE= "NextGameStage";
	}

	/// <summary>
	/// The game modes TitleManager stores: story or free.
	/// </summary>
	public const int GAME_STORY_MODE = 1;
	public const int GAME_FREE_MODE = 2;
	
	/// <summary>
	/// The gameType the stage selectors store: a stage scored in seconds or in points.
	/// </summary>
	public const int TIME_GAME_MODE = 1;
	public const int TIMING_GAME_MODE = 2;

	/// <summary>
	/// The game mode TitleManager stores: 1 is story mode.
	/// </summary>
	public enum GameMode { STROY_MODE = 1 }
	
}
