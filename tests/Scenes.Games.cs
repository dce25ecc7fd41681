/*
 * Builds each game's scene in code for the tests. Each builder makes a camera, a prefabs holder
 * and a host object carrying the in-game overlay and the game's manager script. It then sets the
 * audio clips, prefab objects, buttons and tuning values the manager reads. Shared builders make
 * the overlay, the finish-button prefab and the coloured button row. Fill then gives every
 * still-empty public GameObject field, and every component field from UIWidget's assembly, an
 * object of its own. Fill keeps fields already set, so most builders call it last, after their
 * explicit wiring. Grade thresholds go in as six minimum scores, from best grade down.
 */
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Gives every public GameObject, widget or engine-component field of the script that
	/// the builder left empty an object of its own, named after the field.</summary>
	public static T Fill<T>(T script) where T : Component
	{
		// Only public instance fields are visited, so private or static fields stay as they are.
		foreach (var field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			// Fields already set are kept, which is why builders call Fill after their own wiring.
			if (field.GetValue(script) != null) continue;
			// Only GameObject fields and component types from the same assembly as UIWidget are
			// filled; any other field left null stays null.
			var type = field.FieldType;
			if (type == typeof(GameObject)) field.SetValue(script, Obj(field.Name));
			else if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(UIWidget).Assembly)
			{
				var component = Obj(field.Name).AddComponent(type);
				// Sliders are the one type given a child: a UISprite named foreground, set as
				// foregroundWidget.
				if (component is UISlider slider) slider.foregroundWidget = Add<UISprite>("foreground", slider.gameObject);
				field.SetValue(script, component);
			}
		}
		return script;
	}

	/// <summary>The in-game overlay on the manager's own object, with every widget it names.</summary>
	public static GameUiManager Ui(GameObject host)
	{
		var ui = Fill(host.AddComponent<GameUiManager>());
		// The fever button is parented under its background, so hiding the background also hides
		// the button, and the background starts inactive.
		ui.feverBtnBg.AddComponent<UIWidget>();
		ui.feverBtn.transform.parent = ui.feverBtnBg.transform;
		ui.feverBtnBg.SetActive(false);
		return ui;
	}

	/// <summary>The finish button prefab: children Button (with a UIButtonMessage), Border, FinishLamp, FeverLight.</summary>
	public static GameObject FinishButtonPrefab(GameObject prefabs)
	{
		// The root sits under the prefabs object. Tests find the instantiated copy as
		// FinishButton(Clone) and click its Button child.
		var root = Obj("FinishButton", prefabs);
		Button("Button", null, null, root);
		foreach (var name in new[] { "Border", "FinishLamp", "FeverLight" }) Add<UISprite>(name, root);
		return root;
	}

	/// <summary>The Red, Yellow and Blue buttons in a row, wired to the manager's handlers.</summary>
	public static GameObject ButtonRow(MonoBehaviour target, string red, string yellow, string blue)
	{
		// The children are named Red, Yellow and Blue. OdangTests finds them by those names, and
		// each calls the given handler on the target.
		var row = Obj("ButtonRow");
		Button("Red", target, red, row);
		Button("Yellow", target, yellow, row);
		Button("Blue", target, blue, row);
		return row;
	}

	public static Camera MainCamera()
	{
		var camera = Add<Camera>("Main Camera");
		// Tagged MainCamera so lookups by that tag find it. VirusKill also keeps the returned
		// camera as camera2D.
		camera.tag = "MainCamera";
		return camera;
	}

	/// <summary>
	/// Takes six minimums from S down to E. For example, Grades(10, 8, 6, 4, 2, 1) gives S at 10, C
	/// at 5, E at 1 and F below 1, as MatchActionTests checks.
	/// </summary>
	public static float[] Grades(params float[] mins) { return mins; }

	public static GameManagerSkewer Skewer()
	{
		MainCamera();
		var prefabs = Prefabs();
		var host = Obj("GameManager");
		Ui(host);
		var manager = host.AddComponent<GameManagerSkewer>();
		manager.sceneAudioController = Audio("BUTTON", "FINISH", "ANSWER", "FAIL", "NUMBER", "SUCCESS", "WRONG_ANSWER", "BG", "FEVER", "FINISHBG", "FINISH_SUCCESS", "FINISH_FAIL", "FINISH_MOVE");
		manager.gradeMinScores = Grades(60, 50, 40, 30, 20, 10);
		// Two object sets, each tagged ObjectSet, holding five hotdog sprites with colliders.
		manager.arraySet = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			var set = Obj("Set" + i, prefabs);
			set.tag = "ObjectSet";
			foreach (var name in new[] { "HotdogA", "HotdogB", "HotdogC", "HotdogD", "HotdogE" })
				Add<SpriteRenderer>(name, set).gameObject.AddComponent<Collider2D>();
			manager.arraySet[i] = set;
		}
		manager.arrayDummys = new GameObject[0];
		manager.finishHotDog = Obj("Full_hotdog", prefabs);
		manager.finishHotDog.AddComponent<SpriteRenderer>();
		manager.finishHotDog.AddComponent<Collider2D>();
		manager.finishButtonPrefab = FinishButtonPrefab(prefabs);
		manager.buttonPrefab = ButtonRow(manager, "RedButtonClick", "YellowButtonClick", "BlueButtonClick");

		// The bar carries its own overlay and collider and shares the manager's threshold array.
		// It is linked both ways, through bar.manager and manager.barForScore.
		var barObject = Obj("Bar");
		barObject.AddComponent<Collider2D>();
		Ui(barObject);
		var bar = barObject.AddComponent<Bar>();
		bar.manager = manager;
		bar.gradeMinScores = manager.gradeMinScores;
		bar.sceneAudioController = Audio("ANSWER", "FAIL", "NUMBER", "SUCCESS", "WRONG_ANSWER", "FINISH_SUCCESS", "FINISH_FAIL");
		bar.particle = Particle(prefabs);
		bar.labelCatch = Add<UILabel>("labelCatch", prefabs);
		bar.bonusCatch = Obj("bonusCatch");
		Add<UILabel>("bonusLabel", bar.bonusCatch);
		Add<UISprite>("bonusPts", bar.bonusCatch);
		// Seven hotdog objects, each given a SpriteRenderer.
		bar.arrayHotdogs = new GameObject[7];
		for (int i = 0; i < 7; i++)
		{
			bar.arrayHotdogs[i] = Obj("hotdog" + i, null, false);
			bar.arrayHotdogs[i].AddComponent<SpriteRenderer>();
		}
		// Fill runs on the bar before the manager takes it, and on the manager after every
		// explicit field is set.
		Fill(bar);
		manager.barForScore = bar;
		Fill(manager);
		// A stand-alone collider placed on the layer named BarCheck.
		var check = Add<Collider2D>("BarCheck");
		check.gameObject.layer = LayerMask.NameToLayer("BarCheck");
		return manager;
	}

	public static TitleManagerSkewer SkewerIntro()
	{
		// Intro chain: a FadeManager filled with its backgrounds, a title manager with three title
		// labels, and a second FadeManager. The link and explain managers sit under the first
		// fader's link and explain backgrounds.
		var fader = Fill(Add<FadeManager>("FadeManager", null, false));
		// The link and explain backgrounds and the fade-in object start inactive.
		fader.linkBG.SetActive(false);
		fader.explainBG.SetActive(false);
		fader.fadeIn.SetActive(false);
		var title = Add<TitleManagerSkewer>("TitleManagerSkewer");
		title.fadeManager = fader.gameObject;
		title.titleA = Add<UILabel>("titleA", null, false);
		title.titleB = Add<UILabel>("titleB", null, false);
		title.titleC = Add<UILabel>("titleC", null, false);
		var second = Add<FadeManager>("SecondFadeManager", null, false);
		// The second fader is given the first one's fade and background objects rather than new
		// ones, so both act on the same set.
		second.fadeIn = fader.fadeIn; second.fadeOut = fader.fadeOut;
		second.titleBG = fader.titleBG; second.linkBG = fader.linkBG; second.explainBG = fader.explainBG;
		var link = Add<ExplainLinkManagerSkewer>("ExplainLinkManagerSkewer", fader.linkBG);
		link.fadeManager = fader.gameObject;
		link.secondFadeManager = second;
		var explain = Fill(Add<ExplainManager>("ExplainManager", fader.explainBG));
		// The three explain sets start hidden, and each explain button gets an Animation.
		foreach (var set in new[] { explain.centerSet, explain.leftSet, explain.rightSet }) set.SetActive(false);
		foreach (var button in new[] { explain.cButton, explain.lButton, explain.rButton }) button.AddComponent<Animation>();
		explain.Bar.transform.position = new Vector3(0, -3, 0);
		return title;
	}
}

public static partial class Scenes
{
	public static GameManagerOdang Odang()
	{
		MainCamera();
		var prefabs = Prefabs();
		var host = Obj("GameManager");
		Ui(host);
		var manager = host.AddComponent<GameManagerOdang>();
		manager.sceneAudioController = Audio("BUTTON", "FINSIH", "ANSWER", "FAIL", "FINGER", "DROP", "WRONG_ANSWER", "BG", "FEVER", "FINISHBG", "FINISH_SUCCESS", "FINISH_FAIL", "FINISH_MOVE");
		manager.gradeMinScores = Grades(30, 25, 20, 15, 10, 5);
		manager.bgPrefab = Obj("bg", prefabs);
		manager.bgPrefab.AddComponent<SpriteRenderer>();
		foreach (var name in new[] { "Fever_Left", "Fever_Right", "fever_effect_Star", "Fever_Star", "Left_heart", "Right_heart", "rolypoly_cracker_mountain", "Score_BG" })
			Add<SpriteRenderer>(name, manager.bgPrefab);
		// Local builder for the three fingers. Each gets an Animator, a collider and a Finger
		// script pointing back at the manager.
		GameObject Finger(string name)
		{
			var finger = Obj(name);
			finger.AddComponent<Animator>();
			finger.AddComponent<Collider2D>();
			finger.AddComponent<Finger>().gameManager = manager;
			return finger;
		}
		manager.gameObjectLeftFinger = Finger("LeftFinger");
		manager.gameObjectRightFinger = Finger("RightFinger");
		manager.gameObjectMiddleFinger = Finger("MiddleFinger");
		// The middle finger is the one tagged middle, and it is the finger FinalSnack uses for the
		// finish snack.
		manager.gameObjectMiddleFinger.tag = "middle";
		// The Oden and FinishOden prefabs get a Rigidbody2D and a collider. OdangTests reads a
		// clone's velocity after a one-finger catch.
		foreach (var name in new[] { "Oden", "FinishOden" })
		{
			var snack = Obj(name, prefabs);
			snack.AddComponent<Rigidbody2D>();
			snack.AddComponent<Collider2D>();
		}
		// The manager keeps the two prefab objects, found by name under prefabs.
		manager.gameObjectOden = prefabs.transform.Find("Oden").gameObject;
		manager.gameObjectfinishOden = prefabs.transform.Find("FinishOden").gameObject;
		manager.particle = Particle(prefabs);
		manager.finishButtonPrefab = FinishButtonPrefab(prefabs);
		manager.buttonPrefab = ButtonRow(manager, "RedButtonClick", "YellowButtonClick", "BlueButtonClick");
		manager.bgSprite = Resources.Load<Sprite>("odang_bg");
		manager.OkBgSprite = Resources.Load<Sprite>("odang_ok_bg");
		manager.isFinish = false;
		// count is the number of regular snacks before the finish snack. OdangTests overwrites it
		// inside Load, for example to 3 for three drops followed by the finish.
		manager.count = 10;
		return Fill(manager);
	}
}

public static partial class Scenes
{
	/// <summary>
	/// Builds a roach prefab whose child, named body, holds the Animator and the sprite. The normal
	/// and king roach share one audio controller and one dead-juice prefab.
	/// </summary>
	static GameObject RoachPrefab(GameObject prefabs, string name, bool king, UISceneAudioController audio, GameObject juice)
	{
		var roach = Add<Roach>(name, prefabs);
		roach.isKingRoach = king;
		roach.sceneAudioController = audio;
		roach.p_deadJuice = juice;
		roach.ani = Add<Animator>("body", roach.gameObject);
		roach.ani.gameObject.AddComponent<SpriteRenderer>();
		return roach.gameObject;
	}

	public static CatchRoachGameManager CatchRoach()
	{
		MainCamera();
		var prefabs = Prefabs();
		var host = Obj("0_manager");
		Ui(host);
		var manager = host.AddComponent<CatchRoachGameManager>();
		manager.sceneAudioController = Audio("BUTTON", "FINISH", "ANSWER", "WRONG_ANSWER", "DIE", "HIT", "BG", "FEVER", "FINISHBG", "FINISH_SUCCESS", "FINISH_FAIL");
		var juice = Add<SpriteRenderer>("deadJuice", prefabs).gameObject;
		var roachAudio = Audio("die", "hit");
		manager.p_roach = RoachPrefab(prefabs, "roach", false, roachAudio, juice);
		manager.p_kingRoach = RoachPrefab(prefabs, "kingRoach", true, roachAudio, juice);
		manager.ins_roaches = new System.Collections.Generic.List<GameObject>();
		manager.isChekerOccupied = new bool[3];
		manager.beams = new Collider[3];
		// Three lanes, each with a beam collider on layer 8 that starts disabled, a checker
		// collider, and a lane button calling OnClick_btn1 to OnClick_btn3.
		for (int i = 0; i < 3; i++)
		{
			manager.beams[i] = Add<Collider>("beam" + (i + 1));
			manager.beams[i].gameObject.layer = 8;
			manager.beams[i].enabled = false;
			Add<Collider>("checker" + (i + 1));
			Button("lane" + (i + 1), manager, "OnClick_btn" + (i + 1));
		}
		manager.gradeMinScores = Grades(40, 30, 20, 15, 10, 5);
		manager.roachSpeed = 0;
		manager.spawnDelay = 3;
		manager.maxRoachCountInScreen = 2;
		manager.roach_finish = Obj("roach_finish", null, false);
		manager.roach_finish.AddComponent<SpriteRenderer>();
		return manager;
	}
}

public static partial class Scenes
{
	public static MatchActionGameManager MatchAction()
	{
		MainCamera();
		var host = Obj("GameManager");
		Ui(host);
		var manager = host.AddComponent<MatchActionGameManager>();
		manager.sceneAudioController = Audio("BUTTON", "FINISH", "ANSWER", "WRONG_ANSWER", "CHANGE", "O", "X", "BG", "FEVER", "FINISHBG", "FINISH_SUCCESS", "FINISH_FAIL", "FINISH_MOVE");
		// Six stage and six monitor sprites loaded in the same order, so index i of one matches
		// index i of the other. MatchActionTests.Matching relies on this pairing.
		manager.spr_stages = new Sprite[6];
		manager.spr_monitors = new Sprite[6];
		for (int i = 0; i < 6; i++)
		{
			manager.spr_stages[i] = Resources.Load<Sprite>("stage_" + i);
			manager.spr_monitors[i] = Resources.Load<Sprite>("monitor_" + i);
		}
		manager.ren_monitors = new SpriteRenderer[3];
		// Three monitor renderers, each paired with a button btn1 to btn3 that calls the matching
		// OnClick handler.
		for (int i = 0; i < 3; i++)
		{
			manager.ren_monitors[i] = Add<SpriteRenderer>("monitor" + (i + 1));
			Button("btn" + (i + 1), manager, "OnClick_btn" + (i + 1));
		}
		manager.spr_correct = Resources.Load<Sprite>("correct");
		manager.spr_wrong = Resources.Load<Sprite>("wrong");
		manager.gradeMinScores = Grades(10, 8, 6, 4, 2, 1);
		manager.playableTime = 10;
		return Fill(manager);
	}
}

public static partial class Scenes
{
	/// <summary>The NGUI background prefab: a label and the named sprites the games look up.</summary>
	public static GameObject NguiBg(GameObject prefabs, params string[] sprites)
	{
		var bg = Obj("nguiBg", prefabs);
		// Every background gets the desc label; the sprite names differ per game.
		Add<UILabel>("desc", bg);
		foreach (var name in sprites) Add<UISprite>(name, bg);
		return bg;
	}

	public static MarbleManager Marble()
	{
		MainCamera();
		var prefabs = Prefabs();
		var host = Obj("GameManager");
		Ui(host);
		var manager = host.AddComponent<MarbleManager>();
		manager.sceneAudioController = Audio("BUTTON", "FINISH", "ANSWER", "DROP", "WRONG_ANSWER", "BG", "FEVER", "FINISHBG", "FINISH_SUCCESS", "FINISH_FAIL", "FINISH_MOVE", "TIME", "MOVE");
		// Marble's background gets only the Score_BG sprite.
		manager.nguiBgPrefab = NguiBg(prefabs, "Score_BG");
		manager.finishButtonPrefab = FinishButtonPrefab(prefabs);
		manager.marblePrefab = Add<UISprite>("marble", prefabs).gameObject;
		manager.particle = Particle(prefabs);
		manager.buttonPrefab = ButtonRow(manager, "RedButtonClick", "YellowButtonClick", "BlueButtonClick");
		// seconds and maxSeconds both start at 15.
		manager.seconds = manager.maxSeconds = 15;
		return Fill(manager);
	}
}

public static partial class Scenes
{
	/// <summary>
	/// Sprite names shared by the NGUI games' backgrounds.
	/// </summary>
	static readonly string[] FeverSprites = { "Score_BG", "Fever_Left", "Fever_Right", "fever_effect_Star", "Fever_Star01" };

	public static ColoredPaperManager ColoredPaper()
	{
		MainCamera();
		var prefabs = Prefabs();
		var host = Obj("GameManager");
		Ui(host);
		var manager = host.AddComponent<ColoredPaperManager>();
		manager.sceneAudioController = Audio("BUTTON", "FINISH", "ANSWER", "FAIL", "SUCCESS", "WRONG_ANSWER", "BG", "FEVER", "FINISHBG", "FINISH_SUCCESS", "FINISH_FAIL", "FINISH_MOVE", "TIME");
		manager.nguiBgPrefab = NguiBg(prefabs, FeverSprites);
		manager.coloredPaperPrefab = Add<UISprite>("paper", prefabs).gameObject;
		manager.particle = Particle(prefabs);
		manager.finishButtonPrefab = FinishButtonPrefab(prefabs);
		manager.buttonPrefab = ButtonRow(manager, "RedButtonClick", "YellowButtonClick", "BlueButtonClick");
		manager.gradeMinScores = Grades(30, 25, 20, 15, 10, 5);
		manager.count = 20;
		return Fill(manager);
	}
}

public static partial class Scenes
{
	public static EyeTestManager EyeTest()
	{
		MainCamera();
		var prefabs = Prefabs();
		var host = Obj("GameManager");
		Ui(host);
		var manager = host.AddComponent<EyeTestManager>();
		manager.sceneAudioController = Audio("BUTTON", "FINISH", "FINGER", "SUCCESS", "WRONG_ANSWER", "BG", "FEVER", "FINISHBG", "FINISH_SUCCESS", "FINISH_FAIL", "FINISH_LOOP", "FINISH_MOVE", "TIME");
		manager.nguiBgPrefab = NguiBg(prefabs, FeverSprites);
		manager.visionItemPrefab = Obj("visionItem", prefabs);
		Add<UISprite>("symbol", manager.visionItemPrefab);
		Add<UILabel>("number", manager.visionItemPrefab);
		manager.hand = Add<UISprite>("hand");
		manager.finishItemObj = Add<UISprite>("finishItem", null, false).gameObject;
		manager.finishTargetObj = Add<UISprite>("finishTarget").gameObject;
		manager.finishRotateObj = Add<UISprite>("finishRotate").gameObject;
		manager.numberBgSprite = Resources.Load<Sprite>("numberBg");
		manager.particle = Particle(prefabs);
		manager.finishButtonPrefab = FinishButtonPrefab(prefabs);
		manager.buttonPrefab = ButtonRow(manager, "RedButtonClick", "YellowButtonClick", "BlueButtonClick");
		manager.gradeMinScores = Grades(100, 80, 60, 40, 20, 10);
		manager.count = 50;
		return Fill(manager);
	}
}

public static partial class Scenes
{
	public static FishCuttingManager FishCutting()
	{
		MainCamera();
		var prefabs = Prefabs();
		var host = Obj("GameManager");
		Ui(host);
		var manager = host.AddComponent<FishCuttingManager>();
		manager.sceneAudioController = Audio("BUTTON", "FINISH", "ANSWER", "WRONG_ANSWER", "KNIFE", "LINE", "MOVE", "BG", "FEVER", "FINISHBG", "FINISH_SUCCESS", "FINISH_FAIL", "FINISH_MOVE", "TIME");
		manager.nguiBgPrefab = NguiBg(prefabs, FeverSprites);
		manager.sharkHit = Obj("sharkHit");
		Add<UISprite>("shark02", manager.sharkHit);
		Add<UISprite>("shark03", manager.sharkHit);
		manager.fishItemPrefab = Obj("fish", prefabs);
		// Four fish pieces, tagged fish01 to fish04.
		for (int i = 1; i <= 4; i++) Add<UISprite>("piece" + i, manager.fishItemPrefab).tag = "fish0" + i;
		manager.particle = Particle(prefabs);
		manager.finishButtonPrefab = FinishButtonPrefab(prefabs);
		manager.buttonPrefab = ButtonRow(manager, "RedButtonClick", "YellowButtonClick", "BlueButtonClick");
		manager.gradeMinScores = Grades(60, 50, 40, 30, 20, 10);
		manager.seconds = manager.maxSeconds = 60;
		manager.finishCount = 8;
		// Fill must run before the loop below, because the line, knife and effect sprites it
		// disables are only created by Fill.
		Fill(manager);
		foreach (var sprite in new[] { manager.line01, manager.line02, manager.line03, manager.knife01, manager.knife02, manager.knife03, manager.effect01, manager.effect02, manager.effect03 })
			sprite.enabled = false;
		return manager;
	}
}

public static partial class Scenes
{
	public static CafeManager Cafe()
	{
		MainCamera();
		var prefabs = Prefabs();
		var host = Obj("GameManager");
		Ui(host);
		var manager = host.AddComponent<CafeManager>();
		manager.sceneAudioController = Audio("BUTTON", "FINISH", "FAIL", "SUCCESS", "CHANGE", "BG", "FEVER", "FINISHBG", "FINISH_SUCCESS", "FINISH_FAIL", "FINISH_MOVE", "TIME");
		manager.nguiBgPrefab = NguiBg(prefabs, FeverSprites);
		manager.guestPrefab = Add<UISprite>("guest", prefabs).gameObject;
		manager.menuPrefab = Add<UISprite>("menu", prefabs).gameObject;
		manager.particle = Particle(prefabs);
		manager.finishButtonPrefab = FinishButtonPrefab(prefabs);
		manager.buttonPrefab = ButtonRow(manager, "RedButtonClick", "YellowButtonClick", "BlueButtonClick");
		manager.gradeMinScores = Grades(70, 60, 50, 40, 30, 20);
		manager.seconds = manager.maxSeconds = 30;
		manager.finishCount = 10;
		return Fill(manager);
	}
}

public static partial class Scenes
{
	/// <summary>
	/// There is no camera call at the start; the camera is made near the end and kept as camera2D.
	/// </summary>
	public static VirusKillManager VirusKill()
	{
		var prefabs = Prefabs();
		var host = Obj("GameManager");
		Ui(host);
		var manager = host.AddComponent<VirusKillManager>();
		manager.sceneAudioController = Audio("BUTTON", "FINISHM", "ANSWER", "WRONG_ANSWER", "SUCCESS", "BG", "FEVER", "FINISHBG", "FINISH_SUCCESS", "FINISH_FAIL", "FINISH_MOVE", "TIME");
		manager.nguiBgPrefab = NguiBg(prefabs, FeverSprites);
		manager.monsterPrefab = Add<UISprite>("monster", prefabs).gameObject;
		manager.effectPrefab = Add<UISprite>("effect", prefabs).gameObject;
		manager.particle = Particle(prefabs);
		manager.finishButtonPrefab = FinishButtonPrefab(prefabs);
		manager.buttonPrefab = ButtonRow(manager, "RedButtonClick", "YellowButtonClick", "BlueButtonClick");
		manager.gradeMinScores = Grades(30, 25, 20, 15, 10, 5);
		manager.count = 5;
		manager.stageMaxCount = 5;
		manager.finishCount = 15;
		manager.seconds = manager.maxSeconds = 30;
		manager.camera2D = MainCamera();
		return Fill(manager);
	}
}
