/*
 * Drives the VirusKill scene through the test engine and checks how it behaves in play. Each test
 * opens the scene, advances simulated time, and kills on-screen monsters by pressing the button of
 * their colour. It then asserts the combo text, score, fever music, king finish, grade and the
 * switch to ResultScene. The helpers all work on the `game` field that Open sets when the scene
 * loads, so Open or Start must run before any of them.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class VirusKillTests : TestBase
{
	VirusKillManager game;

	void Open() { Load("VirusKill", () => game = Scenes.VirusKill()); }

	void Start()
	{
		Open();
		Engine.Run(1.6f);
	}

	/// <summary>
	/// Reads the manager's private scoreCount by reflection; if the field is renamed, GetField
	/// returns null and GetValue throws.
	/// </summary>
	int Score { get { return (int)typeof(VirusKillManager).GetField("scoreCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game); } }

	static readonly string[] Colours = { "red", "yellow", "blue" };

	/// <summary>The living monsters on screen: the manager's children showing a plain colour sprite.</summary>
	UISprite[] Monsters()
	{
		// A child counts only if its tag is a colour and its sprite is "m_" plus that tag, so
		// "red" with "m_red" counts and a red one showing any other sprite does not.
		return game.GetComponentsInChildren<UISprite>().Where(s => Colours.Contains(s.tag) && s.spriteName == "m_" + s.tag).ToArray();
	}

	/// <summary>
	/// The button is found by the capitalised colour name, so "yellow" looks up the child "Yellow".
	/// </summary>
	void Press(string colour) { Engine.Click(game.buttonPrefab.transform.Find(char.ToUpper(colour[0]) + colour.Substring(1)).gameObject); }

	/// <summary>Presses the colour of a monster on screen and waits until it is gone.</summary>
	void Kill()
	{
		Assert.True(Engine.RunUntil(() => Monsters().Length > 0, 3f));
		var target = Monsters()[0];
		Press(target.tag);
		// Unity's bool conversion turns false once the target object is destroyed.
		Assert.True(Engine.RunUntil(() => !target, 1f));
	}

	void Finish(int taps)
	{
		Assert.True(Engine.RunUntil(() => GameObject.Find("FinishButton(Clone)") != null, 8f));
		// Single throws unless exactly one king-tagged sprite exists.
		Assert.Equal("m_king", game.GetComponentsInChildren<UISprite>().Single(s => s.tag == "king").spriteName);
		TapFinish(taps);
	}

	[Fact]
	public void FiveWavesFeverKingAndResult()
	{
		User.isSound = true;
		Open();
		Engine.Run(0.6f);
		Assert.Equal("GAME START", game.ui.lb_gameStart.text);
		Engine.Run(1f);
		for (int i = 1; i <= 25; i++)
		{
			Kill();
			Assert.Equal(i + " Combo", game.ui.lb_combo.text);
			if (i == 17) Assert.True(game.sceneAudioController.FeverBgAudio.isPlaying);
		}
		Finish(15);
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH SUCCESS", 4f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 7f));
		Assert.Empty(Engine.exceptions);
		// The failing finish below expects 25 + 2, so the extra 5 comes only with the successful
		// 15-tap finish.
		Assert.Equal(25 + 2 + 5, User.gameScore);
		Assert.Equal("S", User.gameGrade);
	}

	[Fact]
	public void AColourWithNoMonsterIsAMissThatBanksTheCombo()
	{
		Start();
		for (int i = 0; i < 11; i++) Kill();
		Assert.True(Engine.RunUntil(() => Monsters().Length > 0, 3f));
		string absent = Colours.FirstOrDefault(c => Monsters().All(m => m.tag != c));
		// Kills one monster at a time until some colour has no monster left on screen.
		while (absent == null) { Kill(); Assert.True(Engine.RunUntil(() => Monsters().Length > 0, 3f)); absent = Colours.FirstOrDefault(c => Monsters().All(m => m.tag != c)); }
		int killed = Score;
		float before = game.timeSlider.value;
		Press(absent);
		Engine.Run(0.3f);
		Assert.Equal(killed + 1, Score);
		// A miss still adds one to Score and takes between 1.2/30 and 1.4/30 off the time slider.
		Assert.InRange(before - game.timeSlider.value, 1.2f / 30, 1.4f / 30);
		Kill();
		Assert.Equal("1 Combo", game.ui.lb_combo.text);

		// The colour of a monster that is dying, pressed again at once: a miss, the others live.
		Engine.Reset();
		Start();
		string single = null;
		while (!Engine.RunUntil(() => Monsters().Length > 1 && (single = Colours.FirstOrDefault(c => Monsters().Count(m => m.tag == c) == 1)) != null, 3f)) Kill();
		int living = Monsters().Length;
		Press(single);
		// Two frames between the presses mean the second press arrives while the first target is
		// still on its way out.
		Engine.Frame();
		Engine.Frame();
		Press(single);
		Engine.Run(0.2f);
		Assert.Empty(Engine.exceptions);
		Assert.Equal(living - 1, Monsters().Length);
	}

	[Fact]
	public void KingFailsOffCountAndTimeOutScoresZero()
	{
		Start();
		for (int i = 0; i < 25; i++) Kill();
		Finish(16);
		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "FINISH FAIL", 4f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 7f));
		Assert.Equal(25 + 2, User.gameScore);

		Engine.Reset();
		User.SetGameMode(1);
		Start();
		for (int i = 0; i < 10; i++) Kill();
		// Cutting the remaining seconds to 0.1 forces the time-out path.
		game.seconds = 0.1f;
		AssertTimeOut(game.ui.lb_message, "Time Out", 1f);
	}

	[Fact]
	public void ComboTableGradesAndBack()
	{
		Open();
		int[] combos = { 9, 10, 20, 30, 100, 110, 120 };
		// Pay does not grow steadily with the combo: 100 pays 25, 110 pays 0 and 120 pays 30.
		Assert.Equal(new[] { 0, 1, 2, 4, 25, 0, 30 }, ComboPays(game, combos));
		AssertBackGoesTo("FreeMode");
	}
}
