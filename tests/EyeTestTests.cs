using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EyeTestTests : TestBase
{
	EyeTestManager game;

	void Open() { Load("EyeTestScene", () => game = Scenes.EyeTest()); }

	int Score { get { return (int)typeof(EyeTestManager).GetField("scoreCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game); } }

	/// <summary>The symbol at the top of the chart: the first one still on the panel.</summary>
	UISprite Current()
	{
		return game.visionItemPanel.GetComponentsInChildren<UISprite>().First();
	}

	/// <summary>Presses the button for the way the current symbol faces (or a wrong one), then waits
	/// until the chart and hand have moved, as a player would before the next answer.</summary>
	void Answer(bool right = true, float wait = 0.3f)
	{
		string[] directions = { "left", "center", "right" };
		string[] buttons = { "Red", "Yellow", "Blue" };
		int index = System.Array.IndexOf(directions, Current().tag);
		Engine.Click(game.buttonPrefab.transform.Find(buttons[right ? index : (index + 1) % 3]).gameObject);
		Engine.Run(wait);
	}

	void Start()
	{
		Open();
		Engine.Run(1.6f);
	}

	static float Apart(float a, float b)
	{
		float d = System.Math.Abs(a - b) % 360;
		return d > 180 ? 360 - d : d;
	}

	/// <summary>Taps the finish button when the spinning mark is on the target, or far from it.</summary>
	bool StopTheMark(bool onTarget)
	{
		var mark = game.finishRotateObj.transform;
		float target = game.finishTargetObj.transform.localEulerAngles.z;
		bool done = Engine.RunUntil(() => GameObject.Find("FinishButton(Clone)") != null
			&& (onTarget ? Apart(mark.eulerAngles.z, target) < 6 : Apart(mark.eulerAngles.z, target) > 60), 8f);
		Engine.Click(GameObject.Find("FinishButton(Clone)").transform.Find("Button").gameObject);
		return done;
	}

	[Fact]
	public void FiftyAnswersFeverFinishAndResult()
	{
		Start();
		Assert.Equal("GAME START", game.ui.lb_gameStart.text);
		for (int i = 1; i <= 50; i++)
		{
			Answer();
			Assert.Equal(i + " Combo", game.ui.lb_combo.text);
		}
		Assert.Empty(Engine.exceptions);
		Assert.True(Score > 60);
		int beforeFinish = Score;
		Engine.Click(game.buttonPrefab.transform.Find("Red").gameObject);
		Assert.True(StopTheMark(true));
		Assert.Equal("FINISH SUCCESS", game.ui.lb_message.text);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		Assert.Empty(Engine.exceptions);
		Assert.Equal(beforeFinish + 5, User.gameScore);
		Assert.InRange(User.gameTime, 14f, 17f);
		Assert.Equal("S", User.gameGrade);
	}

	[Fact]
	public void OnlyFeverAnswersScoreTwoAndWrongOnesShake()
	{
		Start();
		for (int i = 0; i < 5; i++) Answer();
		Assert.Equal(5, Score);
		float before = game.timeSlider.value;
		Answer(false);
		Assert.Equal(6, Score);
		Assert.InRange(before - game.timeSlider.value, 1.2f / 30, 1.4f / 30);
		for (int i = 0; i < 10; i++) Answer();
		Assert.Equal(16, Score);
		Answer();
		Assert.Equal(18, Score);
		Engine.Run(5f);
		Answer();
		Assert.Equal(18 + 2 + 1, Score);

		// Two different right answers pressed a frame apart: the second waits until the chart has moved.
		Engine.Reset();
		Start();
		var items = game.visionItemPanel.GetComponentsInChildren<UISprite>();
		int k = 0;
		for (; items[k].tag == items[k + 1].tag; k++) Answer();
		Answer(true, Engine.deltaTime);
		Engine.Click(game.buttonPrefab.transform.Find(new[] { "Red", "Yellow", "Blue" }[System.Array.IndexOf(new[] { "left", "center", "right" }, items[k + 1].tag)]).gameObject);
		Engine.Run(0.5f);
		Assert.False(items[k]);
		Assert.Equal((k + 1) + " Combo", game.ui.lb_combo.text);
	}

	[Fact]
	public void MarkOffTargetOrGaugeEmptyFailsAndTimeOutScoresZero()
	{
		Start();
		for (int i = 0; i < 50; i++) Answer();
		int beforeFinish = Score;
		Assert.True(StopTheMark(false));
		Assert.Equal("FINISH FAIL", game.ui.lb_message.text);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		Assert.Equal(beforeFinish, User.gameScore);

		// The 50th answer given while a wrong answer's shake runs: the buttons stay locked after it.
		Engine.Reset();
		Start();
		for (int i = 0; i < 49; i++) Answer();
		Answer(false, Engine.deltaTime);
		Answer();
		Engine.Click(game.buttonPrefab.transform.Find("Blue").gameObject);
		Assert.Empty(Engine.exceptions);
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH FAIL", 10f));

		Engine.Reset();
		User.SetGameMode(1);
		Start();
		for (int i = 0; i < 5; i++) Answer();
		game.seconds = 0.1f;
		AssertTimeOut(game.ui.lb_message, "Time Out", 1f);
	}

	[Fact]
	public void ComboTableGradesAndBack()
	{
		Open();
		int[] combos = { 4, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55 };
		int[] pays = { 0, 1, 2, 4, 6, 8, 11, 14, 17, 21, 25, 0 };
		Assert.Equal(pays, ComboPays(game, combos));
		AssertBackGoesTo("FreeMode");
	}
}
