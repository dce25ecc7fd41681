/*
 * Plays the oden-catching game by hand. Drop waits for a new snack clone, presses Red and/or Blue,
 * then sends the fingers the trigger and DisableCollide messages that collision and animation
 * would send. FinalSnack does the same for the finish snack through the middle finger. Field reads
 * private counters by reflection, so the tests can check combo, fever and score state that the
 * screen does not show. The tests cover scoring per catch, fever timing, what a miss does to combo
 * and score, finish success and failure, and the values handed to the result scene.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class OdangTests : TestBase
{
	GameManagerOdang game;
	GameObject snack;

	void Open(int count)
	{
		Load("GameOdang", () => { game = Scenes.Odang(); game.count = count; });
	}

	/// <summary>
	/// A wrong field name gives a null FieldInfo and fails the call; the field must also hold an
	/// int.
	/// </summary>
	int Field(string name) { return (int)typeof(GameManagerOdang).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game); }

	GameObject Button(string name) { return game.buttonPrefab.transform.Find(name).gameObject; }

	void NextSnack(string name)
	{
		var previous = snack;
		// Waits for a clone other than the one handled last, so two drops never act on the same
		// snack.
		Assert.True(Engine.RunUntil(() => (snack = GameObject.Find(name)) != null && snack != previous, 8f));
	}

	/// <summary>The player presses the buttons; the snack then touches the closed fingers and the
	/// finger animation fires DisableCollide.</summary>
	void Drop(bool left, bool right)
	{
		NextSnack("Oden(Clone)");
		if (left) Engine.Click(Button("Red"));
		if (right) Engine.Click(Button("Blue"));
		Engine.Run(0.1f);
		// Triggers go only to the pressed fingers. After them, just one finger fires
		// DisableCollide, the left one whenever left was pressed.
		if (left) game.gameObjectLeftFinger.SendMessage("OnTriggerEnter2D", snack.GetComponent<Collider2D>());
		if (right) game.gameObjectRightFinger.SendMessage("OnTriggerEnter2D", snack.GetComponent<Collider2D>());
		(left ? game.gameObjectLeftFinger : game.gameObjectRightFinger).SendMessage("DisableCollide");
	}

	void FinalSnack(bool tapFirst)
	{
		NextSnack("FinishOden(Clone)");
		if (tapFirst) Engine.Click(GameObject.Find("FinishButton(Clone)").transform.Find("Button").gameObject);
		game.gameObjectMiddleFinger.SendMessage("OnTriggerEnter2D", snack.GetComponent<Collider2D>());
		game.gameObjectMiddleFinger.SendMessage("DisableCollide");
	}

	[Fact]
	public void CatchesFeverMissThenFinishSuccessAndResult()
	{
		Open(10);
		Engine.Run(0.6f);
		Assert.Equal("GAME START", game.ui.lb_gameStart.text);
		for (int i = 1; i <= 8; i++)
		{
			Drop(true, true);
			Assert.Equal(i + " Combo", game.ui.lb_combo.text);
			// Each two-finger catch adds 2 to the score shown.
			Assert.Equal("" + 2 * i, game.labelScore.text);
		}
		Assert.Equal("LeftOdenAction", game.gameObjectLeftFinger.GetComponent<Animator>().state);
		Assert.Equal(8, Field("feverCount"));
		Drop(true, false);
		Assert.Equal(0, Field("comboCount"));
		// A left-only catch pushes the snack sideways at x 10, and the right-only case below gives
		// -10.
		Assert.Equal(new Vector2(10, snack.rigidbody2D.velocity.y), snack.rigidbody2D.velocity);
		// The miss resets the combo, and the score moves from 16 to 18.
		Assert.Equal(18, Field("scoreCount"));
		Drop(true, true);
		Assert.Equal(20, Field("scoreCount"));

		FinalSnack(true);
		Assert.Equal("FINISH SUCCESS", game.ui.lb_message.text);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 7f));
		Assert.Empty(Engine.exceptions);
		// 20 scored in play plus 6 for the successful finish, as in 6 + 1 + 6 below. The time is
		// the score negated.
		Assert.Equal(26, User.gameScore);
		Assert.Equal(-26f, User.gameTime);
		Assert.Equal("A", User.gameGrade);
	}

	[Fact]
	public void FeverStartsOnTheEighthCatchAndEndsFiveSecondsLater()
	{
		User.isSound = true;
		Open(10);
		for (int i = 0; i < 7; i++) Drop(true, true);
		Assert.False(game.sceneAudioController.FeverBgAudio.isPlaying);
		Drop(true, true);
		Assert.True(game.sceneAudioController.FeverBgAudio.isPlaying);
		// Fever is expected to last about five seconds: it is still playing at 4.8 s, stopped by
		// 5.1 s, and feverCount is reset.
		Engine.Run(4.8f);
		Assert.True(game.sceneAudioController.FeverBgAudio.isPlaying);
		Engine.Run(0.3f);
		Assert.False(game.sceneAudioController.FeverBgAudio.isPlaying);
		Assert.Equal(0, Field("feverCount"));
	}

	[Fact]
	public void OneFingerOrNoneIsAMissThatBanksTheCombo()
	{
		Open(6);
		for (int i = 0; i < 3; i++) Drop(true, true);
		Drop(false, true);
		// Three catches scored 6, and the miss banked the combo of 3 for 1 more point.
		Assert.Equal(6 + 1, Field("scoreCount"));
		Assert.Equal(-10f, snack.rigidbody2D.velocity.x);
		Drop(true, true);
		NextSnack("Oden(Clone)");
		snack = null;
		// The next snack falls with no press. After 2.1 s the combo of 1 is banked for nothing and
		// reset, so the score stays at 7 + 2.
		Engine.Run(2.1f);
		Assert.Equal(0, Field("comboCount"));
		Assert.Equal(9, Field("scoreCount"));
	}

	[Fact]
	public void FinishBanksTheLastComboOnceAndFailsWithoutTheTap()
	{
		Open(3);
		for (int i = 0; i < 3; i++) Drop(true, true);
		FinalSnack(true);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 8f));
		// 6 for three catches, 1 for banking the combo of 3 once, and 6 for the successful finish.
		Assert.Equal(6 + 1 + 6, User.gameScore);

		Engine.Reset();
		Open(1);
		Drop(true, true);
		FinalSnack(false);
		Assert.Equal("FINISH FAIL", game.ui.lb_message.text);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 8f));
		// Without the tap the finish fails, the score is just the 2 from one catch, and it grades
		// F.
		Assert.Equal(2, User.gameScore);
		Assert.Equal("F", User.gameGrade);
	}

	[Fact]
	public void ComboTableGradesAndBack()
	{
		Open(1);
		int[] combos = { 2, 3, 6, 9, 12, 15, 16, 18, 21 };
		// Banked points expected per combo size, paired by index: a combo of 3 pays 1, 15 pays 12
		// and 16 pays 8.
		int[] pays = { 0, 1, 2, 4, 5, 12, 8, 10, 10 };
		Assert.Equal(pays, ComboPays(game, combos));
		Assert.Equal("S", game.GetGrade(30));
		Assert.Equal("E", game.GetGrade(5));
		Assert.Equal("F", game.GetGrade(4));
		User.SetGameMode(1);
		AssertBackGoesTo("StroyMode");
	}
}
