/*
 * Tests the skewer game and its intro. Thrust plays one move: it clicks a colour button and then
 * fakes the physics by sending trigger messages to the bar for each hotdog reached and for the
 * background check. WaitForSet waits for the next hotdog set and its buttons. The tests pin the
 * score, combo, fever, finish and grade rules with worked numbers. The intro test follows the
 * title, fade and demo timeline up to the game loading.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SkewerTests : TestBase
{
	GameManagerSkewer game;

	void Open() { Load("GameSkewer", () => game = Scenes.Skewer()); }

	static GameObject CurrentSet() { return GameObject.FindWithTag("ObjectSet"); }

	/// <summary>A colour button thrusts the bar; the physics then reports each hotdog the thrust
	/// reaches, and the background check, while the bar's collider is on.</summary>
	void Thrust(string button, int reached)
	{
		Engine.Click(game.buttonPrefab.transform.Find(button).gameObject);
		var bar = game.barForScore;
		// Only the first "reached" colliders of the current set are hit; for example, 2 hits two
		// hotdogs and 0 hits none.
		var hotdogs = CurrentSet().GetComponentsInChildren<Collider2D>().Take(reached).ToList();
		// The collider is checked before each message, so once a hit disables it the remaining
		// hotdogs and the background check go unsent.
		foreach (var hotdog in hotdogs) if (bar.collider2D.enabled) bar.SendMessage("OnTriggerEnter2D", hotdog);
		if (bar.collider2D.enabled) bar.SendMessage("OnTriggerEnter2D", GameObject.Find("BarCheck").GetComponent<Collider2D>());
	}

	bool WaitForSet()
	{
		// A set is ready when an object tagged ObjectSet exists and the button bar is active. This
		// returns false after 3 seconds.
		return Engine.RunUntil(() => CurrentSet() != null && game.buttonPrefab.activeSelf, 3f);
	}

	[Fact]
	public void FullSkewersScoreComboFeverThenFinishAndResult()
	{
		User.SetGameMode(1);
		Open();
		Engine.Run(0.6f);
		Assert.Equal("GAME START", game.ui.lb_gameStart.text);
		for (int stage = 0; stage < 11; stage++)
		{
			Assert.True(WaitForSet());
			// The colour cycles Red, Yellow, Blue by stage, so stage 4 uses Yellow.
			Thrust(stage % 3 == 0 ? "Red" : stage % 3 == 1 ? "Yellow" : "Blue", 5);
			Engine.Run(0.2f);
			Assert.Equal(stage + 1, game.comboCount);
			Assert.Equal((stage + 1) + " Combo", game.barForScore.ui.lb_combo.text);
			// Fever is off for the first four combos and on at the fifth.
			if (stage == 4) Assert.True(game.isFeverCheck);
			if (stage < 4) Assert.False(game.isFeverCheck);
			Engine.RunUntil(() => CurrentSet() == null, 2f);
		}
		// Eleven full skewers at 5 hotdogs each give 55.
		Assert.Equal(55, game.scoreCount);
		Assert.True(Engine.RunUntil(() => GameObject.Find("FinishButton(Clone)") != null, 6f));
		Assert.True(Engine.RunUntil(() => GameObject.Find("Full_hotdog(Clone)") != null, 3f));
		// The score rises by 4 between the last skewer and the full hotdog's appearance.
		Assert.Equal(59, game.scoreCount);
		Engine.Click(GameObject.Find("FinishButton(Clone)").transform.Find("Button").gameObject);
		game.barForScore.SendMessage("OnTriggerEnter2D", GameObject.Find("Full_hotdog(Clone)").GetComponent<Collider2D>());
		game.barForScore.SendMessage("OnTriggerEnter2D", GameObject.Find("BarCheck").GetComponent<Collider2D>());
		Engine.Run(0.2f);
		Assert.Equal("FINISH SUCCESS", game.barForScore.ui.lb_message.text);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		Assert.InRange(Engine.exceptions.Count, 0, 0);
		Assert.Equal(65, User.gameScore);
		// The stored time is the negative of the final score, here -65.
		Assert.Equal(-65f, User.gameTime);
		Assert.Equal("S", User.gameGrade);
		Assert.InRange(Time.time, 30f, 34f);
	}

	[Fact]
	public void MissBanksComboAndEmptyThrustCostsAPoint()
	{
		Open();
		Engine.Run(2f);
		for (int i = 0; i < 3; i++)
		{
			WaitForSet();
			Thrust("Red", 5);
			Engine.RunUntil(() => CurrentSet() == null, 2f);
		}
		Assert.Equal(3, game.comboCount);
		WaitForSet();
		Thrust("Yellow", 2);
		Engine.Run(0.2f);
		Assert.Equal(0, game.comboCount);
		// A miss after a combo of 3 pays that combo's table value of 1. The score is 15 from the
		// full skewers, plus 2 hotdogs, plus 1, which makes 18, and the combo resets to 0.
		Assert.Equal(15 + 2 + 1, game.scoreCount);
		Engine.RunUntil(() => CurrentSet() == null, 2f);
		WaitForSet();
		Thrust("Blue", 0);
		Engine.Run(0.2f);
		// A thrust that reaches nothing takes one point, so the score goes from 18 to 17.
		Assert.Equal(17, game.scoreCount);
	}

	[Fact]
	public void FinishFailWithoutTheFullHotdogAndBackLeaves()
	{
		Open();
		// A stage count of 0 brings on the finish at once.
		game.stageCount = 0;
		Assert.True(Engine.RunUntil(() => GameObject.Find("Full_hotdog(Clone)") != null, 10f));
		Engine.Click(GameObject.Find("FinishButton(Clone)").transform.Find("Button").gameObject);
		game.barForScore.SendMessage("OnTriggerEnter2D", GameObject.Find("BarCheck").GetComponent<Collider2D>());
		Engine.Run(0.2f);
		Assert.Equal("FINISH FAIL", game.barForScore.ui.lb_message.text);
		// Hitting only the background check on the finish fails it and costs one point, so the
		// score goes from 0 to -1.
		Assert.Equal(-1, game.scoreCount);

		AssertBackGoesTo("FreeMode");
	}

	[Fact]
	public void ComboTableAndGradeThresholds()
	{
		Open();
		var bar = game.barForScore;
		int[] combos = { 0, 2, 3, 6, 9, 12, 15, 18, 21, 24, 27, 30, 31, 33 };
		int[] pays = { 0, 0, 1, 2, 4, 5, 8, 10, 12, 14, 16, 23, 18, 0 };
		// Pays rise with the combo up to 23 at 30, then drop to 18 at 31 and 0 at 33. Combos 0 and
		// 2 pay nothing.
		Assert.Equal(pays, combos.Select(bar.GetComboToScore).ToArray());
		// The pairs 60/59, 30/29 and 10/9 bracket the S/A, C/D and E/F cutoffs.
		Assert.Equal(new[] { "S", "A", "B", "C", "D", "E", "F" }, new float[] { 60, 59, 40, 30, 29, 10, 9 }.Select(game.GetGrade).ToArray());
	}
}

public class SkewerIntroTests : TestBase
{
	[Fact]
	public void TitlesFadeToTheDemoThenTheGameLoads()
	{
		TitleManagerSkewer title = null;
		Load("SkewerIntro", () => title = Scenes.SkewerIntro());
		var fader = title.fadeManager.GetComponent<FadeManager>();
		// The times add up: titleA is shown at 0.6 s, titleC at 2.9 s and the fader at 3.9 s. The
		// link screen shows at 5.0 s and the explanation at 8.0 s.
		Engine.Run(0.6f);
		Assert.True(title.titleA.gameObject.activeSelf);
		Assert.False(title.titleB.gameObject.activeSelf);
		Engine.Run(2.3f);
		Assert.True(title.titleC.gameObject.activeSelf);
		Assert.Equal(Vector3.zero, title.titleA.transform.position);
		Engine.Run(1f);
		Assert.True(fader.gameObject.activeSelf);
		Engine.Run(1.1f);
		Assert.False(fader.titleBG.activeSelf);
		Assert.True(fader.linkBG.activeSelf && fader.fadeIn.activeSelf && !fader.fadeOut.activeSelf);
		Engine.Run(3f);
		Assert.False(fader.linkBG.activeSelf);
		Assert.True(fader.explainBG.activeSelf);

		var explain = fader.explainBG.GetComponentInChildren<ExplainManager>();
		Engine.Run(4.1f);
		Assert.Equal(new Vector3(0, -1, 0), explain.Bar.transform.position);
		Assert.False(explain.cButton.GetComponent<Animation>().isPlaying);
		Engine.Run(1f);
		Assert.Equal(new Vector3(0, -3, 0), explain.Bar.transform.position);
		Engine.Run(4f);
		// The demo bar moves (0,-1,0) at 12.1 s, then (0,-3,0) at 13.1 s, then tilts to 325
		// degrees at 17.1 s and rests upright at 18.1 s. The 2 sets the number of decimal places
		// compared.
		Assert.Equal(325f, explain.Bar.transform.eulerAngles.z, 2);
		Assert.Equal(new Vector3(0, -0.6f, 0), explain.Bar.transform.position);
		Engine.Run(1f);
		Assert.Equal(Quaternion.identity, explain.Bar.transform.rotation);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "GameSkewer", 7f));
	}

	[Fact]
	public void BackSkipsToTheGame()
	{
		Load("SkewerIntro", () => Scenes.SkewerIntro());
		// Escape on the intro loads GameSkewer within one frame.
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.Equal("GameSkewer", Application.loadedLevelName);
	}
}
