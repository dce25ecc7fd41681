/*
 * Exercises the menu scenes: the story-mode stage map, the free-mode list, and the explanation
 * scene that hands off to each game. Each test seeds PlayerPrefs or User fields before Load builds
 * the scene, because the scripts read that state as they start; Engine.Reset clears it between
 * looped cases. The map tests check which four stage sprites show, which slot can be clicked, and
 * the User.currentStage and User.gameType a click sets. The list tests check titles, grade sprites
 * and per-stage game types, and the explanation tests check the title-then-description order and
 * the scene each stage opens.
 */
using UnityEngine;
using Xunit;

public class MenuTests : TestBase
{
	[Fact]
	public void StoryMapFirstRunOpensOnlyTheFirstStage()
	{
		User.isSound = true;
		StageSelector map = null;
		Load("StroyMode", () => map = Scenes.StoryMode());
		Engine.Frame();
		// With no stored progress, the map shows stages 1 to 4, and only stage 1 is open.
		Assert.Equal(new[] { "freemode_01", "freemode_02", "freemode_03", "freemode_04" },
			new[] { map.stageBack01.spriteName, map.stageBack02.spriteName, map.stageBack03.spriteName, map.stageBack04.spriteName });
		Assert.Equal("stage_01", map.stageTitle01.spriteName);
		Assert.True(map.sceneAudioController.MainBgAudio.isPlaying);

		Engine.Click(map.stageBack02.gameObject);
		Engine.Frame();
		// Stage 2 is still closed, so clicking it leaves the map loaded.
		Assert.Equal("StroyMode", Application.loadedLevelName);
		Engine.Click(map.stageBack01.gameObject);
		Engine.Frame();
		Assert.Equal(1, User.currentStage);
		// Stage 1 sets game type 2, the first entry of the stage table used below.
		Assert.Equal(2, User.gameType);
		Assert.Equal("ExplainScene", Application.loadedLevelName);
	}

	[Fact]
	public void StoryMapUnlocksTheNextStageAndMovesThePanel()
	{
		// CurrentStages 9 with NextGameStage 10 is expected to be stored as CurrentStages 10. The
		// map then shows stages 8 to 11 and slides the panel from -650 to -1300 over about two
		// seconds.
		PlayerPrefs.SetInt("CurrentStages", 9);
		PlayerPrefs.SetInt("NextGameStage", 10);
		StageSelector map = null;
		Load("StroyMode", () => map = Scenes.StoryMode());
		Engine.Frame();
		Assert.Equal(new[] { "freemode_08", "freemode_09", "freemode_10", "freemode_11" },
			new[] { map.stageBack01.spriteName, map.stageBack02.spriteName, map.stageBack03.spriteName, map.stageBack04.spriteName });
		Assert.Equal(10, PlayerPrefs.GetInt("CurrentStages"));
		Assert.Equal(-650f, map.panel.transform.localPosition.y);
		Engine.Run(2.1f);
		Assert.Equal(-1300f, map.panel.transform.localPosition.y, 1);

		Engine.Click(map.stageBack04.gameObject);
		// Neither the fourth slot (stage 11) nor the first (stage 8) opens the explanation here.
		// Only the third slot, stage 10, does.
		Engine.Click(map.stageBack01.gameObject);
		Engine.Frame();
		Assert.Equal("StroyMode", Application.loadedLevelName);
		Engine.Click(map.stageBack03.gameObject);
		Engine.Frame();
		Assert.Equal(10, User.currentStage);
		Assert.Equal(1, User.gameType);
		Assert.Equal("ExplainScene", Application.loadedLevelName);
	}

	[Fact]
	public void StoryMapStageTableSetsGameTypeAndBackGoesToTitle()
	{
		// Game type per stage, indexed by stage - 1. The loop starts at stage 2, so entry 0 is
		// covered by the first test.
		int[] expected = { 2, 1, 2, 2, 1, 1, 1, 1, 2, 1 };
		for (int stage = 2; stage <= 10; stage++)
		{
			Engine.Reset();
			PlayerPrefs.SetInt("CurrentStages", stage);
			StageSelector map = null;
			Load("StroyMode", () => map = Scenes.StoryMode());
			// With CurrentStages set to the loop stage, the second slot is expected to hold that
			// stage.
			Engine.Click(map.stageBack02.gameObject);
			Engine.Frame();
			Assert.Equal(stage, User.currentStage);
			Assert.Equal(expected[stage - 1], User.gameType);
		}
		// Loaded without a reset, so the map opens on the stage-10 progress left by the loop;
		// Escape then returns to the title scene.
		Load("StroyMode", () => Scenes.StoryMode());
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.Equal("title", Application.loadedLevelName);
	}

	[Fact]
	public void FreeModeListShowsTitlesGradesAndOpensAGame()
	{
		// Stored grades exist for stages 1, 4 and 8 only. Stage 2 has none, so its grade sprite is
		// expected to stay disabled.
		PlayerPrefs.SetInt("Game_Grade01", 150);
		PlayerPrefs.SetInt("Game_Grade04", 10);
		PlayerPrefs.SetInt("Game_Grade08", 7);
		User.currentStage = 3;
		FreeModeStageSelector list = null;
		Load("FreeMode", () => list = Scenes.FreeMode());
		Engine.Frame();
		Assert.Equal("StageTitle01", list.stage01.key);
		Assert.Equal("Hotdog Skewer", list.stage01.GetComponent<UILabel>().text);
		Assert.Equal("Cafe", list.stage10.GetComponent<UILabel>().text);
		Assert.True(list.stageGrade01.enabled);
		Assert.Equal("a", list.stageGrade01.spriteName);
		Assert.Equal("f", list.stageGrade04.spriteName);
		Assert.False(list.stageGrade02.enabled);
		Assert.True(list.stageGrade08.enabled);
		// For stage 8, a low stored value of 7 grades s, while 10 for stage 4 grades f. The second
		// part of this test shows 12 for stage 8 grading c.
		Assert.Equal("s", list.stageGrade08.spriteName);
		// Expected scroll position and clip offset for this setup, which has User.currentStage set
		// to 3.
		Assert.Equal(1517f, list.scrollView.transform.localPosition.y);
		Assert.Equal(-1580f, list.scrollView.clipOffset.y);

		// The click goes to the label's parent, which carries the button, not to the label.
		Engine.Click(list.stage06.transform.parent.gameObject);
		Engine.Frame();
		Assert.Equal(6, User.currentStage);
		// Stage 6 is expected to select Constants.TIME_GAME_MODE.
		Assert.Equal(Constants.TIME_GAME_MODE, User.gameType);
		Assert.Equal("ExplainScene", Application.loadedLevelName);
	}

	[Fact]
	public void FreeModeGradeThresholdsAndButtonTable()
	{
		var list = Scenes.FreeMode();
		var sprite = list.stageGrade01;
		// Minimum scores for s, a, b, c, d and e in that order. 160 meets the first and gives s,
		// 90 meets only the last and gives e, and 89 meets none and gives f. A score of 1 is
		// expected to give an empty grade and hide the sprite, while 0 gives f and shows it.
		float[] mins = { 160f, 140f, 120f, 110f, 100f, 90f };
		Assert.Equal(string.Empty, list.GetGrade(sprite, 1, mins));
		Assert.False(sprite.enabled);
		Assert.Equal("s", list.GetGrade(sprite, 160, mins));
		Assert.Equal("e", list.GetGrade(sprite, 90, mins));
		Assert.Equal("f", list.GetGrade(sprite, 89, mins));
		Assert.Equal("f", list.GetGrade(sprite, 0, mins));
		Assert.True(sprite.enabled);

		int[] types = { 2, 1, 2, 2, 1, 1, 1, 1, 2, 1 };
		for (int i = 0; i < 10; i++)
		{
			// Buttons game1 to game10 each select their stage and take the game type from the
			// table.
			Engine.Click(GameObject.Find("game" + (i + 1)));
			Assert.Equal(i + 1, User.currentStage);
			Assert.Equal(types[i], User.gameType);
		}

		// Off an Android player the list still fills; stage 8's stored whole seconds get their grade.
		Engine.Reset();
		Application.platform = RuntimePlatform.WindowsEditor;
		PlayerPrefs.SetInt("Game_Grade08", 12);
		Load("FreeMode", () => list = Scenes.FreeMode());
		Engine.Frame();
		Assert.Empty(Engine.exceptions);
		Assert.Equal("Hotdog Skewer", list.stage01.GetComponent<UILabel>().text);
		Assert.Equal("c", list.stageGrade08.spriteName);
	}

	[Fact]
	public void ExplanationShowsTitleThenDescriptionThenOpensTheGame()
	{
		User.currentStage = 4;
		ExplainSceneManager explain = null;
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// The culture is switched only around the load, so the scene picks English. It is restored
		// in finally so that later tests keep their own culture.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
		try { Load("ExplainScene", () => explain = Scenes.Explain()); }
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		Engine.Frame();
		Assert.Equal("English", Localization.language);
		Assert.Equal("Catch Roach", explain.title.text);
		Assert.Equal("Fire the lane beams to squash the roaches.", explain.description.text);
		Assert.Equal("game_4", explain.currentGameSprite.sprite.name);
		// A tap in the first second does not skip the title, which is still shown after one
		// second.
		Engine.Tap();
		Engine.Run(1f);
		Assert.True(explain.titleLabel.gameObject.activeSelf);

		Engine.Run(1.2f);
		Engine.Tap();
		Engine.Run(0.1f);
		Assert.False(explain.titleLabel.gameObject.activeSelf);
		Assert.Equal("game_ex_4", explain.spriteBackground.sprite.name);
		Assert.StartsWith("Tap a lane", explain.description.text);
		Assert.Equal("English", Localization.language);
		Assert.Equal("ExplainScene", Application.loadedLevelName);
		// About a second after the description shows, the scene opens the stage-4 game.
		Engine.Run(1f);
		Assert.Equal("catchRoach", Application.loadedLevelName);
	}

	[Fact]
	public void ExplanationSceneTableAndStageSixHidesTheDescription()
	{
		// Scene opened by each stage, indexed by stage - 1.
		string[] scenes = { "GameSkewer", "EyeTestScene", "GameOdang", "catchRoach", "VirusKill", "FishCutting", "ColoredPaperScene", "MarbleScene", "matchAction", "CafeScene" };
		for (int stage = 1; stage <= 10; stage++)
		{
			Engine.Reset();
			User.currentStage = stage;
			ExplainSceneManager explain = null;
			Load("ExplainScene", () => explain = Scenes.Explain());
			Engine.Run(2.1f);
			Engine.Tap();
			Engine.Run(0.1f);
			// Stage 6 is the only stage whose description label stays hidden after the tap.
			Assert.Equal(stage != 6, explain.descriptionLabel.gameObject.activeSelf);
			Engine.Run(1f);
			Assert.Equal(scenes[stage - 1], Application.loadedLevelName);
		}

		// Off an Android player the explanation still starts and opens the game.
		Engine.Reset();
		Application.platform = RuntimePlatform.WindowsEditor;
		User.currentStage = 1;
		Load("ExplainScene", () => Scenes.Explain());
		Engine.Run(2.1f);
		Engine.Tap();
		Engine.Run(1.1f);
		Assert.Equal("GameSkewer", Application.loadedLevelName);
	}
}
