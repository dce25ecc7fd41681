/*
 * Builds the menu scenes for tests: the story-mode stage picker, the free-mode game list and the
 * game explanation screen. Each builder adds the scene's script, points its fields at fresh
 * objects made by the shared Add, Obj, Button and Audio helpers, and returns it. Some fields are
 * set by reflection from names built in loops, so those names must match the scripts' public
 * fields.
 */
using UnityEngine;

public static partial class Scenes
{
	public static StageSelector StoryMode()
	{
		var selector = Add<StageSelector>("StageSelector");
		selector.sceneAudioController = Audio("BG", "SELECT", "MOVE");
		selector.panel = Obj("panel");
		var backs = new UISprite[4];
		for (int i = 0; i < 4; i++)
		{
			// For i = 2 this makes a button named stageBack03 whose message calls "Stage03Click"
			// on the selector, placed under the panel. The stage's title sprite is added as a
			// child of that button.
			backs[i] = Button("stageBack0" + (i + 1), selector, "Stage0" + (i + 1) + "Click", selector.panel).GetComponent<UISprite>();
			var title = Add<UISprite>("stageTitle0" + (i + 1), backs[i].gameObject);
			// GetField without binding flags finds public fields only, so a missing or private
			// stageTitle0N field makes this line throw.
			typeof(StageSelector).GetField("stageTitle0" + (i + 1)).SetValue(selector, title);
		}
		selector.stageBack01 = backs[0]; selector.stageBack02 = backs[1]; selector.stageBack03 = backs[2]; selector.stageBack04 = backs[3];
		return selector;
	}

	/// <summary>
	/// Entry i-1 is the handler for button game i. Order matters, and the loop below reads all ten
	/// entries.
	/// </summary>
	public static readonly string[] FreeModeHandlers = { "OpenHotdogGame", "OpenEyeTestGame", "OpenOdangGame", "catchRoachGame",
		"OpenVirusKillGame", "OpenFishCuttingGame", "OpenColoredPageGame", "OpenmarbleGame", "matchActionGame", "CafeSceneGame" };

	public static FreeModeStageSelector FreeMode()
	{
		var selector = Add<FreeModeStageSelector>("FreeModeStageSelector");
		selector.sceneAudioController = Audio("BG", "SELECT");
		selector.scrollView = Add<UIPanel>("scrollView");
		for (int i = 1; i <= 10; i++)
		{
			var button = Button("game" + i, selector, FreeModeHandlers[i - 1], selector.scrollView.gameObject);
			// The title label carries a UILocalize, and the field receives that UILocalize rather
			// than the label.
			var title = Add<UILabel>("title" + i, button).gameObject.AddComponent<UILocalize>();
			var grade = Add<UISprite>("grade" + i, button);
			// Grade sprites start disabled.
			grade.enabled = false;
			// The "00" format pads to two digits, so i = 7 sets stage07 and stageGrade07, and i =
			// 10 sets stage10.
			typeof(FreeModeStageSelector).GetField("stage" + i.ToString("00")).SetValue(selector, title);
			typeof(FreeModeStageSelector).GetField("stageGrade" + i.ToString("00")).SetValue(selector, grade);
		}
		return selector;
	}

	public static ExplainSceneManager Explain()
	{
		var manager = Add<ExplainSceneManager>("ExplainSceneManager");
		manager.sceneAudioController = Audio("BG");
		manager.gameSprite = new Sprite[10];
		manager.gameExSprite = new Sprite[10];
		for (int i = 0; i < 10; i++)
		{
			// Index i holds game_(i+1), so slot 0 is game_1 and slot 9 is game_10.
			manager.gameSprite[i] = Resources.Load<Sprite>("game_" + (i + 1));
			manager.gameExSprite[i] = Resources.Load<Sprite>("game_ex_" + (i + 1));
		}
		manager.currentGameSprite = Add<SpriteRenderer>("currentGameSprite");
		manager.spriteMC = Add<SpriteRenderer>("spriteMC");
		manager.spriteBackground = Add<SpriteRenderer>("spriteBackground");
		manager.description = Add<UILabel>("description");
		manager.title = Add<UILabel>("title");
		manager.titleShadow = Add<UILabel>("titleShadow");
		manager.descriptionLabel = manager.description.gameObject.AddComponent<UILocalize>();
		manager.titleLabel = manager.title.gameObject.AddComponent<UILocalize>();
		manager.titleShadowLabel = manager.titleShadow.gameObject.AddComponent<UILocalize>();
		return manager;
	}
}
