/*
 * Plays the cafe mini-game through the test engine: each test loads the scene, then Serve waits
 * until the speech bubble and all three menu slots show, finds the slot whose sprite matches the
 * bubble, and clicks the colour button at that slot's position. The tests then check the combo
 * label, the fever music, the time slider, the finish taps and the score, grade and time left in
 * User once ResultScene loads. The private score is read by reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CafeTests : TestBase
{
	CafeManager game;

	void Open() { Load("CafeScene", () => game = Scenes.Cafe()); }

	/// <summary>
	/// Reads the private scoreCount field by name; renaming that field breaks every test that uses
	/// Score.
	/// </summary>
	int Score { get { return (int)typeof(CafeManager).GetField("scoreCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game); } }

	/// <summary>The three slots on screen: the menu sprites below the guests, left to right.</summary>
	UISprite[] Slots()
	{
		// Sorting by local x makes index 0, 1 and 2 match the Red, Yellow and Blue buttons used in
		// Serve.
		return game.gamePanel.GetComponentsInChildren<UISprite>().Where(s => s.name == "menu(Clone)").OrderBy(s => s.transform.localPosition.x).ToArray();
	}

	bool WaitForOrder() { return Engine.RunUntil(() => game.speechBubble.enabled && Slots().Count(s => s.enabled) == 3, 3f); }

	/// <summary>Serves the slot whose drink is the one in the bubble (or a wrong one).</summary>
	void Serve(bool right = true)
	{
		Assert.True(WaitForOrder());
		int slot = System.Array.FindIndex(Slots(), s => s.spriteName == game.speechBubbleMenu.spriteName);
		// A wrong serve presses the next button round, for example slot 2 gives index 0, Red.
		Engine.Click(game.buttonPrefab.transform.Find(new[] { "Red", "Yellow", "Blue" }[right ? slot : (slot + 1) % 3]).gameObject);
		Assert.Equal(right ? "o_message" : "x_message", game.orderResult.spriteName);
		// Waiting for the result mark to hide keeps the next WaitForOrder from seeing the order
		// that was just served.
		Assert.True(Engine.RunUntil(() => !game.orderResult.enabled, 2f));
	}

	void Finish(int taps)
	{
		Assert.True(Engine.RunUntil(() => GameObject.Find("FinishButton(Clone)") != null, 8f));
		Assert.Equal("bubble_menu_final", game.speechBubbleMenu.spriteName);
		TapFinish(taps);
	}

	[Fact]
	public void FortyOrdersFeverFinalOrderAndResultOnce()
	{
		User.isSound = true;
		Open();
		Engine.Run(0.6f);
		Assert.Equal("GAME START", game.ui.lb_gameStart.text);
		for (int i = 1; i <= 40; i++)
		{
			Serve();
			Assert.Equal(i + " Combo", game.ui.lb_combo.text);
			if (i == 15) Assert.True(game.sceneAudioController.FeverBgAudio.isPlaying);
		}
		var log = new System.IO.StringWriter();
		// Console output is captured only for the finish, so the grade line can be counted and
		// must appear exactly once.
		System.Console.SetOut(log);
		Finish(10);
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH SUCCESS", 4f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("grade : "));
		Assert.Empty(Engine.exceptions);
		// 40 served orders plus the 25 that a 40 combo pays in ComboTableGradesAndBack, plus 5 and
		// 1 more for the successful finish.
		Assert.Equal(40 + 25 + 5 + 1, User.gameScore);
		Assert.Equal("S", User.gameGrade);
		Assert.InRange(User.gameTime, 8f, 12f);
	}

	[Fact]
	public void WrongSlotAndTimeoutAreMissesAndTheWindowShrinks()
	{
		Open();
		for (int i = 0; i < 5; i++) Serve();
		float before = game.timeSlider.value;
		Serve(false);
		// One miss must take between 1.2 and 1.5 seconds off the slider, which runs over 30
		// seconds.
		Assert.InRange(before - game.timeSlider.value, 1.2f / 30, 1.5f / 30);
		// Five served orders plus one more point that the miss leaves behind.
		Assert.True(Engine.RunUntil(() => Score == 5 + 1, 0.5f));

		Assert.True(WaitForOrder());
		float start = Time.time;
		Assert.True(Engine.RunUntil(() => game.orderResult.enabled, 3f));
		Assert.Equal("x_message", game.orderResult.spriteName);
		// The unanswered order must time out after about 1.9 seconds (2.2 minus 0.3), allowing a
		// frame early or two late.
		Assert.InRange(Time.time - start, 2.2f - 0.3f - 0.02f, 2.2f - 0.3f + 0.04f);
	}

	[Fact]
	public void FinalOrderFailsOffCountAndTimeOutScoresZero()
	{
		Open();
		for (int i = 0; i < 40; i++) Serve();
		// The colour buttons stay locked for the final order: a tap before the finish button does nothing.
		var yellow = game.buttonPrefab.transform.Find("Yellow").gameObject;
		// Yellow is clicked on every frame while the test waits; the asserted score below shows
		// that none of these clicks counted.
		Assert.True(Engine.RunUntil(() => { Engine.Click(yellow); return GameObject.Find("FinishButton(Clone)") != null; }, 8f));
		Finish(9);
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH FAIL", 4f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		// 40 orders plus the 25 from the combo, with no finish bonus, because nine taps fail the
		// finish.
		Assert.Equal(40 + 25, User.gameScore);

		Engine.Reset();
		User.SetGameMode(1);
		Open();
		for (int i = 0; i < 4; i++) Serve();
		// Cutting the remaining time to 0.05 s forces the time-out within the one-second check.
		game.seconds = 0.05f;
		AssertTimeOut(game.ui.lb_message, "Time Out", 1f);
	}

	[Fact]
	public void ComboTableGradesAndBack()
	{
		Open();
		int[] combos = { 3, 4, 8, 12, 32, 36, 40 };
		// Combos of 3 and 36 pay nothing, while 40 pays 25.
		Assert.Equal(new[] { 0, 1, 2, 4, 19, 0, 25 }, ComboPays(game, combos));
		Assert.Equal(new[] { "S", "A", "E", "F" }, new float[] { 70, 69, 20, 19 }.Select(game.GetGrade).ToArray());
		AssertBackGoesTo("FreeMode");
	}
}
