/*
 * Plays the fish-cutting scene: each fish shows up to three lines, and Cut presses the button
 * under each line shown, then waits for the lines to hide. The tests check combo labels and fever
 * music over forty fish, the time cost and combo reset of a wrong button or a missed fish, how the
 * time a fish stays on screen shrinks, and the finish taps on the last fish. Score is read from a
 * private field by reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class FishCuttingTests : TestBase
{
	FishCuttingManager game;

	void Open() { Load("FishCutting", () => game = Scenes.FishCutting()); }

	int Score { get { return (int)typeof(FishCuttingManager).GetField("scoreCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game); } }

	/// <summary>
	/// The order matches the Red, Yellow and Blue button order used by Press.
	/// </summary>
	UISprite[] Lines { get { return new[] { game.line01, game.line02, game.line03 }; } }

	void Press(int line) { Engine.Click(game.buttonPrefab.transform.Find(new[] { "Red", "Yellow", "Blue" }[line]).gameObject); }

	bool WaitForFish() { return Engine.RunUntil(() => Lines.Any(l => l.enabled), 3f); }

	/// <summary>Waits for the next fish, then presses the button of each line shown on it (or lets it pass).</summary>
	void Cut(bool all = true)
	{
		Assert.True(WaitForFish());
		// With all false, no button is pressed and the fish goes by as a miss.
		if (all) for (int i = 0; i < 3; i++) if (Lines[i].enabled) Press(i);
		Assert.True(Engine.RunUntil(() => Lines.All(l => !l.enabled), 2f));
		Engine.Run(0.1f);
	}


	[Fact]
	public void FortyFishFeverSharkAndResult()
	{
		User.isSound = true;
		Open();
		Engine.Run(0.6f);
		Assert.Equal("GAME START", game.ui.lb_gameStart.text);
		for (int i = 1; i <= 40; i++)
		{
			Cut();
			Engine.Run(0.1f);
			Assert.Equal(i + " Combo", game.ui.lb_combo.text);
			if (i == 10) Assert.True(game.sceneAudioController.FeverBgAudio.isPlaying);
		}
		// 40 fish plus the 25 that a 40 combo pays, counted before the finish.
		Assert.True(Engine.RunUntil(() => Score == 40 + 25, 1f));
		TapFinish(8);
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH SUCCESS", 4f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		Assert.Empty(Engine.exceptions);
		Assert.Equal(40 + 25 + 5, User.gameScore);
		Assert.Equal("S", User.gameGrade);
		Assert.InRange(User.gameTime, 15f, 25f);
	}

	[Fact]
	public void WrongButtonAndMissedFishCostASecondEachAndBankTheCombo()
	{
		Open();
		for (int i = 0; i < 4; i++) Cut();
		Assert.True(WaitForFish());
		// Skips fish that show all three lines, so at least one line is hidden and a wrong button
		// exists.
		while (Lines.All(l => l.enabled)) { Cut(); Assert.True(WaitForFish()); }
		int cut = Score;
		float before = game.timeSlider.value;
		// Pressing the button of a hidden line is the wrong answer.
		Press(System.Array.FindIndex(Lines, l => !l.enabled));
		Engine.Run(0.3f);
		// A wrong button must take 1.2 to 1.4 seconds off the slider, which runs over 60 seconds.
		Assert.InRange(before - game.timeSlider.value, 1.2f / 60, 1.4f / 60);
		Assert.Equal(cut + 1, Score);
		Assert.True(Engine.RunUntil(() => Lines.All(l => !l.enabled), 2f));
		Cut();
		// The next fish adds 1 and the combo starts again at 1.
		Assert.Equal(cut + 2, Score);
		Assert.Equal("1 Combo", game.ui.lb_combo.text);
	}

	[Fact]
	public void FishWindowShrinksToItsFloor()
	{
		Open();
		// Measures how long a fish's lines stay shown, from the frame they appear to the frame
		// they all hide.
		float Window()
		{
			Assert.True(WaitForFish());
			float start = Time.time;
			Engine.RunUntil(() => Lines.All(l => !l.enabled), 2f);
			return Time.time - start;
		}
		// The window starts near 1.11 s and shrinks by about 0.05 s per fish; after twelve fish it
		// stays near 0.62 s.
		Assert.InRange(Window(), 1.09f, 1.13f);
		Assert.InRange(Window(), 1.04f, 1.08f);
		for (int i = 0; i < 10; i++) Window();
		Assert.InRange(Window(), 0.6f, 0.64f);
	}

	[Fact]
	public void NoFeverOnTheLastFishAndSharkFailsOffCount()
	{
		User.isSound = true;
		Open();
		for (int i = 0; i < 29; i++) Cut();
		// Letting the 30th fish go by ends the streak, so fever does not start again before the
		// last fish.
		Cut(false);
		for (int i = 30; i < 40; i++) Cut();
		Assert.Equal(1, game.sceneAudioController.FeverBgAudio.playCount);
		TapFinish(7);
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH FAIL", 4f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		// 39 fish cut plus 12 and 2 for the two streaks; seven taps fail the finish, so no bonus
		// is added.
		Assert.Equal(39 + 12 + 2, User.gameScore);

		Engine.Reset();
		User.SetGameMode(1);
		Open();
		for (int i = 0; i < 4; i++) Cut();
		game.seconds = 0.1f;
		AssertTimeOut(game.ui.lb_message, "Time Out", 1f);
	}

	[Fact]
	public void ComboTableGradesAndBack()
	{
		Open();
		int[] combos = { 3, 4, 8, 12, 40 };
		Assert.Equal(new[] { 0, 1, 2, 4, 25 }, ComboPays(game, combos));
		Assert.Equal(new[] { "S", "E", "F" }, new float[] { 60, 10, 9 }.Select(game.GetGrade).ToArray());
		AssertBackGoesTo("FreeMode");
	}
}
