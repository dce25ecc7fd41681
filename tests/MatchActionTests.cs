/*
 * Drives the match-action game scene through the test engine. It loads the scene, picks monitors
 * by comparing the sprites on screen, and checks score, combo, the time slider, the fever button,
 * grades and the hand-off to the result scene. Open must run before any helper, because every
 * helper reads the game field it sets. Matching finds the stage sprite's index in spr_stages and
 * then the monitor whose sprite is spr_monitors at that index, so it depends on both arrays
 * sharing one order.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchActionTests : TestBase
{
	MatchActionGameManager game;

	void Open() { Load("matchAction", () => game = Scenes.MatchAction()); }

	GameUiManager Ui { get { return game.GetComponent<GameUiManager>(); } }

	/// <summary>The monitor showing the stage's colour, read from the sprites on screen.</summary>
	int Matching()
	{
		int colour = Array.IndexOf(game.spr_stages, game.ren_stage.sprite);
		// Returns -1 when no monitor shows the matching sprite.
		return Array.FindIndex(game.ren_monitors, m => m.sprite == game.spr_monitors[colour]);
	}

	/// <summary>
	/// Buttons are named btn1 to btn3, so monitor index 0 maps to btn1.
	/// </summary>
	void Pick(int index) { Engine.Click(GameObject.Find("btn" + (index + 1))); }

	void WaitForQuiz() { Assert.True(Engine.RunUntil(() => game.isInputAvailabe, 8f)); }

	[Fact]
	public void RightPicksFeverTimeRunsOutBonusTapsThenResult()
	{
		Open();
		Engine.Run(0.6f);
		Assert.Equal("GAME START", Ui.lb_gameStart.text);
		Engine.Run(2.5f);
		Assert.Equal(0f, game.spr_instruction.transform.position.x, 3);
		WaitForQuiz();
		// Keeps picking the right monitor while input is open until fever starts. The score is
		// expected to be 7 at that moment.
		Assert.True(Engine.RunUntil(() => { if (game.isInputAvailabe && !Ui.isFever) Pick(Matching()); return Ui.isFever; }, 10f));
		Assert.Equal(7f, game.score);
		Assert.Equal("fever", Ui.bgAni.state);
		float slider = Ui.timeSlide.value;
		Engine.Click(Ui.feverBtn.gameObject);
		Engine.Frame();
		// One fever tap is expected to add 0.03 to the slider within a frame. The repeat check a
		// second later shows the slider has not moved since.
		Assert.Equal(slider + 0.03f, Ui.timeSlide.value, 3);
		Engine.Run(1f);
		Assert.Equal(slider + 0.03f, Ui.timeSlide.value, 3);

		// Right picks go on through fever until the game ends with grade S, at which point the
		// slider reads 0.
		Assert.True(Engine.RunUntil(() => { if (game.isInputAvailabe) Pick(Matching()); return game.gradeString == "S"; }, 20f));
		Assert.Equal("Game Over", Ui.lb_message.text);
		Assert.Equal(0f, Ui.timeSlide.value);
		float final = game.score;
		Engine.Click(Ui.feverBtn.gameObject);
		Engine.Click(Ui.feverBtn.gameObject);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 5f));
		Assert.Empty(Engine.exceptions);
		// The two fever taps after game over are expected to add one point each. The stored score
		// is therefore the truncated final score plus 2, and the stored time is that score
		// negated.
		Assert.Equal((int)final + 2, User.gameScore);
		Assert.Equal(-User.gameScore, User.gameTime);
		Assert.Equal("S", User.gameGrade);
	}

	[Fact]
	public void WrongPickCostsASecondAndNoPickCostsTwo()
	{
		Open();
		WaitForQuiz();
		Pick(Matching());
		WaitForQuiz();
		Assert.Equal(1, game.combo);
		float before = Ui.timeSlide.value;
		// (Matching() + 1) % 3 chooses a different monitor whenever Matching returns 0, 1 or 2,
		// which makes the pick wrong.
		Pick((Matching() + 1) % 3);
		Engine.Frame();
		Assert.Equal(0, game.combo);
		// A wrong pick is expected to cost 0.1 of the slider, plus 0.002 of drain over the frame.
		Assert.Equal(before - 0.1f - 0.002f, Ui.timeSlide.value, 3);
		Assert.Equal("wrong", game.ren_monitors.First(m => m.sprite == game.spr_wrong).sprite.name);

		WaitForQuiz();
		Pick(Matching());
		Assert.Equal(1, game.combo);
		WaitForQuiz();
		before = Ui.timeSlide.value;
		Assert.True(Engine.RunUntil(() => game.combo == 0, 1.2f));
		Engine.Frame();
		// Letting the question lapse is expected to cost 0.2. The extra 0.09 to 0.13 is the drain
		// over the time waited, and the range allows for frame timing.
		Assert.InRange(before - Ui.timeSlide.value, 0.2f + 0.09f, 0.2f + 0.13f);
	}

	[Fact]
	public void FeverButtonIsCappedGradesAndNoBonusBelowB()
	{
		Open();
		// Sample scores for each grade boundary: 10 gives S, 5 still gives C and 0 gives F.
		Assert.Equal(new[] { "S", "A", "B", "C", "D", "E", "F" }, new float[] { 10, 8, 6, 5, 2, 1, 0 }.Select(game.GetGrade).ToArray());
		WaitForQuiz();
		Engine.Click(Ui.feverBtn.gameObject);
		Engine.Frame();
		// Tapping fever before fever starts leaves the slider capped at 1.
		Assert.Equal(1f, Ui.timeSlide.value, 2);
		Pick(Matching());
		Assert.True(Engine.RunUntil(() => game.gradeString != null && game.gradeString != "", 15f));
		Assert.Equal("E", game.gradeString);
		Assert.False(Ui.feverBtnBg.activeSelf);
		Engine.Click(Ui.feverBtn.gameObject);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 2f));
		// One right pick scores 1, which grades E. The fever button is then hidden, and the tap
		// after it adds nothing.
		Assert.Equal(1, User.gameScore);

		Engine.Reset();
		Open();
		AssertBackGoesTo("FreeMode");
	}
}
