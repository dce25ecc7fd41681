/*
 * Plays the marble scene, where each colour tap drops one candy into a bottle and a cap then
 * lowers towards the neck. Drop clicks one button a frame, and Cap reads the cap's height. The
 * tests check that the bottle starts sinking after the 11th candy, that pressing finish while the
 * cap is in the neck succeeds and scores by the time used, that a cap too high, a late press or an
 * overfill fails, and how seconds left map to grades.
 */
using UnityEngine;
using Xunit;

public class MarbleTests : TestBase
{
	MarbleManager game;

	void Open() { Load("MarbleScene", () => game = Scenes.Marble()); }

	static readonly string[] Colours = { "Red", "Yellow", "Blue" };

	/// <summary>The player taps the colour buttons, one tap a frame, until that many candies dropped.</summary>
	void Drop(int candies)
	{
		// One click each frame, cycling Red, Yellow and Blue, so every click drops a candy.
		for (int i = 0; i < candies; i++)
		{
			Engine.Click(game.buttonPrefab.transform.Find(Colours[i % 3]).gameObject);
			Engine.Frame();
		}
	}

	GameObject FinishButton() { return GameObject.Find("FinishButton(Clone)").transform.Find("Button").gameObject; }

	/// <summary>
	/// The world height of the bottle case, used as the cap's height.
	/// </summary>
	float Cap { get { return game.bottleCase.transform.position.y; } }

	[Fact]
	public void HundredCandiesThenTheCapInTheNeckIsASuccess()
	{
		Open();
		Assert.Equal("C100", game.missionLabel.text);
		Engine.Run(1.6f);
		Assert.Equal("GAME START", game.ui.lb_gameStart.text);
		float bottle = game.bottle.transform.position.y;
		Drop(11);
		Assert.Equal("11", game.marbleCountLabel.text);
		// The bottle does not move for the first 11 candies, then the 12th lowers it by 0.012.
		Assert.Equal(bottle, game.bottle.transform.position.y);
		Drop(1);
		Assert.Equal(bottle - 0.012f, game.bottle.transform.position.y, 4);
		Assert.InRange(game.timeSlider.value, 0.9f, 0.99f);
		Drop(88);
		Assert.Equal("100", game.marbleCountLabel.text);
		Assert.True(Engine.RunUntil(() => GameObject.Find("FinishButton(Clone)") != null, 5f));
		// Below 0.6 the cap counts as in the neck.
		Assert.True(Engine.RunUntil(() => Cap < 0.6f, 3f));
		Engine.Click(FinishButton());
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH SUCCESS", 1f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		Assert.Empty(Engine.exceptions);
		Assert.InRange(User.gameTime, 2f, 3f);
		// The score is three times the seconds left out of 15; for example, a time of 2.5 gives
		// (int)37.5 = 37.
		Assert.Equal((int)((15 - User.gameTime) * 3), User.gameScore);
		Assert.Equal("S", User.gameGrade);
	}

	[Fact]
	public void CapTooHighOrTooLateFails()
	{
		Open();
		Engine.Run(1.6f);
		Drop(100);
		Assert.True(Engine.RunUntil(() => GameObject.Find("FinishButton(Clone)") != null, 5f));
		// Pressing finish while the cap is still above 0.69 fails.
		Assert.True(Cap > 0.69f);
		Engine.Click(FinishButton());
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH FAIL", 2f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		float failed = User.gameTime;

		Engine.Reset();
		Open();
		Engine.Run(1.6f);
		Drop(100);
		// Without a press, the finish fails by itself once the cap passes the neck.
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH FAIL", 8f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		Assert.InRange(User.gameTime, 3f, 4.2f);
		Assert.InRange(failed, 3f, 4.2f);
	}

	[Fact]
	public void OverfillFailsOnceWithNoTimeLeft()
	{
		Open();
		Engine.Run(1.6f);
		Drop(100);
		// Once the finish button shows and the cap is below 1.4, one more candy overfills the
		// bottle.
		Assert.True(Engine.RunUntil(() => GameObject.Find("FinishButton(Clone)") != null && Cap < 1.4f, 8f));
		Drop(1);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 8f));
		Assert.Equal(0, User.gameScore);
		// An overfill records the full 15 seconds, score 0 and grade F, without the FINISH FAIL
		// message.
		Assert.Equal(15f, User.gameTime);
		Assert.Equal("F", User.gameGrade);
		Assert.NotEqual("FINISH FAIL", game.ui.lb_message.text);
	}

	[Fact]
	public void TimeOutAndTheTimeBasedGrades()
	{
		User.isSound = true;
		User.SetGameMode(1);
		Open();
		Engine.Run(1.6f);
		Drop(30);
		// Waits until the slider bar turns red, which marks the last stretch of time.
		Assert.True(Engine.RunUntil(() => game.timeSlider.foregroundWidget.color == new Color(255, 0, 0, 1), 15f));
		// The time-out text here has two spaces.
		AssertTimeOut(game.ui.lb_message, "Time  Out", 3f);
		Assert.Empty(game.sceneAudioController.TimeAudio.oneShots);
		Assert.Equal(1, game.sceneAudioController.TimeAudio.playCount);

		// Seconds left map to grades: 7.5 gives S and 0.5 gives E, while 6 is expected to leave
		// the grade empty.
		foreach (var (left, grade) in new[] { (7.5f, "S"), (5.5f, "A"), (4.5f, "B"), (3.5f, "C"), (1.5f, "D"), (0.5f, "E"), (6f, "") })
		{
			Engine.Reset();
			Open();
			game.seconds = left;
			// Starting the coroutine by name and reading the grade right after means the grade
			// must be set before its first yield.
			game.StartCoroutine("moveSelectScene");
			Assert.Equal(grade, User.gameGrade);
		}
		AssertBackGoesTo("StroyMode");
	}
}
