/*
 * Plays the coloured-paper scene, where the top paper's tag names its colour and Answer presses
 * the primary buttons that mix it, all in the same frame. The tests run a full round of papers
 * into the finish paper and then tap the finish counter. They also check that a wrong mix cuts the
 * time and banks the streak, that tap counts off by one fail, and the combo and grade tables.
 * Private counters are read by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ColoredPaperTests : TestBase
{
	ColoredPaperManager game;

	/// <summary>
	/// The paper count is set inside the load callback, so it is in place before the scene starts.
	/// </summary>
	void Open(int count = 20) { Load("ColoredPaperScene", () => { game = Scenes.ColoredPaper(); game.count = count; }); }

	int Field(string name) { return (int)typeof(ColoredPaperManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game); }

	/// <summary>
	/// Secondary colours need two buttons, for example orange is Red with Yellow.
	/// </summary>
	static readonly Dictionary<string, string[]> Mix = new Dictionary<string, string[]> {
		{ "red", new[] { "Red" } }, { "yellow", new[] { "Yellow" } }, { "blue", new[] { "Blue" } },
		{ "orange", new[] { "Red", "Yellow" } }, { "purple", new[] { "Red", "Blue" } }, { "green", new[] { "Yellow", "Blue" } } };

	/// <summary>The top paper on screen: the last paper left on the manager.</summary>
	UISprite Top() { return game.GetComponentsInChildren<UISprite>().Last(); }

	/// <summary>Presses the buttons that mix the top paper's colour (or the wrong ones), together.</summary>
	void Answer(bool right = true)
	{
		string colour = Top().tag;
		Assert.Equal(colour, Top().spriteName);
		// A wrong answer takes the first entry in insertion order whose colour differs: red for
		// every colour except red itself, which gets yellow.
		var buttons = right ? Mix[colour] : Mix.First(m => m.Key != colour && m.Key != "finish").Value;
		// All the clicks land before any frame runs, so the game sees them as pressed together.
		foreach (var button in buttons) Engine.Click(game.buttonPrefab.transform.Find(button).gameObject);
		Engine.Run(0.3f);
	}

	[Fact]
	public void MixesFeverFinishTapsAndResult()
	{
		User.isSound = true;
		Open();
		Engine.Run(1.6f);
		Assert.Equal("GAME START", game.ui.lb_gameStart.text);
		for (int i = 1; i <= 19; i++)
		{
			Answer();
			Assert.Equal(i + " Combo", game.ui.lb_combo.text);
			if (i == 10) Assert.True(game.sceneAudioController.FeverBgAudio.isPlaying);
		}
		// With count 20, the 20th paper is the finish paper.
		Assert.Equal("finish", Top().tag);
		TapFinish(15);
		// Fifteen taps bring the counter shown on the finish paper down to zero.
		Assert.Equal("x 0", game.finishCountLabel.text);
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH SUCCESS", 4f));
		Assert.True(game.frog.enabled);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 8f));
		Assert.Empty(Engine.exceptions);
		// 19 papers plus 5 for the finish, which grades as B.
		Assert.Equal(19 + 5, User.gameScore);
		Assert.Equal("B", User.gameGrade);
		Assert.InRange(User.gameTime, 5f, 7f);
		Assert.Equal(1, game.sceneAudioController.FeverBgAudio.playCount);
	}

	[Fact]
	public void WrongMixShakesCostsASecondAndBanksTheStreak()
	{
		Open();
		Engine.Run(1.6f);
		for (int i = 0; i < 8; i++) Answer();
		float before = game.timeSlider.value;
		Answer(false);
		Engine.Run(0.1f);
		Assert.Equal(0, Field("comboCount"));
		// After the miss, 8 answered papers plus the 2 that an 8 combo pays.
		Assert.Equal(8 + 2, Field("scoreCount"));
		Assert.InRange(before - game.timeSlider.value, 1.3f / 30, 1.5f / 30);
		Answer();
		Engine.Run(1.1f);
		// The next right answer adds 1, for 11.
		Assert.Equal(11, Field("scoreCount"));
	}

	[Fact]
	public void TooFewOrTooManyFinishTapsFailAndTimeOutScoresZero()
	{
		foreach (int taps in new[] { 14, 16 })
		{
			Engine.Reset();
			// Three papers give two colour papers and then the finish paper.
			Open(3);
			Engine.Run(1.6f);
			Answer(); Answer();
			TapFinish(taps);
			Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH FAIL", 4f));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
			// Only the two answers count; a failed finish adds no bonus.
			Assert.Equal(2, User.gameScore);
		}

		Engine.Reset();
		User.SetGameMode(1);
		Open();
		Engine.Run(1.6f);
		for (int i = 0; i < 4; i++) Answer();
		game.seconds = 0.1f;
		AssertTimeOut(game.ui.lb_message, "Time Out", 1f);
	}

	[Fact]
	public void ComboTableGradesAndBack()
	{
		Open();
		int[] combos = { 3, 4, 8, 12, 16, 20, 24, 28, 32, 36, 40 };
		// Combos of 3 and 36 pay nothing, while 40 pays 25.
		int[] pays = { 0, 1, 2, 4, 5, 8, 11, 15, 19, 0, 25 };
		Assert.Equal(pays, ComboPays(game, combos));
		Assert.Equal(new[] { "S", "E", "F" }, new float[] { 30, 5, 4 }.Select(game.GetGrade).ToArray());
		AssertBackGoesTo("FreeMode");
	}
}
