/*
 * Plays the roach-catching scene: a tap on a lane button turns that lane's beam on, and the test
 * stands in for physics by sending OnCollisionEnter to a roach while its lane's beam is lit. Some
 * tests let the game spawn roaches and shoot them until the fever wave starts and the game ends.
 * Others set maxRoachCountInScreen to zero and place roaches by hand to check king scoring, the
 * 20-combo wave, grades and bonus taps. Results are read from the manager and from User after
 * ResultScene loads.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CatchRoachTests : TestBase
{
	CatchRoachGameManager game;

	void Open() { Load("catchRoach", () => game = Scenes.CatchRoach()); }

	/// <summary>
	/// Lanes are 2.4 units apart and centred on x = 0: x = -2.4 gives lane 0, x = 0 gives lane 1,
	/// and x = 5 rounds to 3 and is clamped to lane 2.
	/// </summary>
	static int Lane(GameObject roach) { return Math.Clamp((int)Math.Round(roach.transform.position.x / 2.4f) + 1, 0, 2); }

	/// <summary>The player taps the lane of the lowest living roach on screen; the physics reports
	/// the beam's hit while the beam is on.</summary>
	void ShootOne()
	{
		// The `r &&` test uses Unity's bool conversion of Object to skip destroyed roaches; y < 5
		// keeps only roaches already on screen, and the lowest one is picked.
		var roach = game.ins_roaches.Where(r => r && r.GetComponent<Roach>().isAlive && r.transform.position.y < 5)
			.OrderBy(r => r.transform.position.y).FirstOrDefault();
		if (roach == null) return;
		int lane = Lane(roach);
		Engine.Click(GameObject.Find("lane" + (lane + 1)));
		// The hit is sent only if the tap actually lit the beam, so a tap made while the beam is
		// still off misses, as it would in play.
		if (game.beams[lane].enabled) roach.SendMessage("OnCollisionEnter", new Collision(game.beams[lane]));
	}

	[Fact]
	public void KillRoachesFeverWaveThenEscapeEndsWithBonusTaps()
	{
		Open();
		Engine.Run(0.6f);
		Assert.Equal("GAME START", game.ui.lb_gameStart.text);
		// Shoots at most one roach each frame, for up to 120 game seconds, until fever starts.
		Assert.True(Engine.RunUntil(() => { ShootOne(); return game.ui.isFever; }, 120f));
		Assert.Equal("fever", game.ui.bgAni.state);
		float beforeWave = game.score;
		Assert.True(beforeWave >= 20);
		Assert.True(Engine.RunUntil(() => !game.ui.isFever, 20f));
		Assert.True(game.score >= beforeWave + 20);
		Assert.Equal("idle", game.ui.bgAni.state);

		Assert.True(Engine.RunUntil(() => game.ui.lb_message.text == "Game Over", 30f));
		Assert.Equal("S", game.gradeString);
		float atGameOver = game.score;
		// Each bonus tap gets its own frame and adds one point: five taps add 5.
		for (int i = 0; i < 5; i++) { Engine.Click(game.ui.feverBtn.gameObject); Engine.Frame(); }
		Assert.Equal(atGameOver + 5, game.score);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 6f));
		Assert.Empty(Engine.exceptions);
		Assert.Equal((int)atGameOver + 5, User.gameScore);
		// In this game the time stored for the result is the score negated.
		Assert.Equal(-User.gameScore, User.gameTime);
		Assert.Equal("S", User.gameGrade);
	}

	GameObject Spawn(bool king, float x, float y)
	{
		var roach = (GameObject)UnityEngine.Object.Instantiate(king ? game.p_kingRoach : game.p_roach);
		roach.transform.position = new Vector3(x, y, 0);
		// The roach is turned 180 degrees about z, as the test's placed roaches need.
		roach.transform.rotation = Quaternion.Euler(0, 0, -180);
		game.ins_roaches.Add(roach);
		return roach;
	}

	void StartGame()
	{
		Open();
		// With no room on screen the game spawns nothing, so only the roaches placed by Spawn take
		// part.
		game.maxRoachCountInScreen = 0;
		Engine.Run(1.6f);
	}

	[Fact]
	public void KingsScoreTwoAndTwentyComboStartsTheWave()
	{
		StartGame();
		var king = Spawn(true, 0, 3);
		Engine.Click(GameObject.Find("lane2"));
		king.SendMessage("OnCollisionEnter", new Collision(game.beams[1]));
		Engine.Run(0.05f);
		// A king roach is worth 2 points, and its beam goes out once it has hit.
		Assert.Equal(2f, game.score);
		Assert.False(game.beams[1].enabled);
		Engine.Click(GameObject.Find("lane1"));
		Spawn(false, -2.4f, 3).SendMessage("OnCollisionEnter", new Collision(game.beams[0]));
		Engine.Run(0.15f);
		Assert.Equal(3f, game.score);
		Assert.Equal(2, game.combo);
		// These taps hit nothing; the check after them shows that both beams go out again within
		// 0.1 s.
		Engine.Click(GameObject.Find("lane1"));
		Engine.Frame();
		Engine.Click(GameObject.Find("lane3"));
		Engine.Run(0.1f);
		Assert.False(game.beams[0].enabled || game.beams[2].enabled);

		// With the combo at 19, the next kill makes 20 and starts the wave, which also kills the
		// other roach and empties the list.
		game.combo = 19;
		var last = Spawn(false, 2.4f, 3);
		var other = Spawn(false, 0, 2);
		Engine.Click(GameObject.Find("lane3"));
		last.SendMessage("OnCollisionEnter", new Collision(game.beams[2]));
		Engine.Run(0.3f);
		Assert.True(game.ui.isFever);
		Assert.False(other.GetComponent<Roach>().isAlive);
		Assert.Empty(game.ins_roaches);
	}

	[Fact]
	public void GradesAndBonusTapsOnlyForPassingGrades()
	{
		StartGame();
		// Grade thresholds: 40 gives S, 30 A, 20 B, 15 C, 14 D, 5 E and 4 F.
		Assert.Equal(new[] { "S", "A", "B", "C", "D", "E", "F" }, new float[] { 40, 30, 20, 15, 14, 5, 4 }.Select(game.GetGrade).ToArray());
		game.score = 14;
		var log = new StringWriter();
		Console.SetOut(log);
		// Two roaches placed just above y = -6 go off the bottom within two frames, which ends the
		// game.
		Spawn(false, 0, -5.99f);
		Spawn(false, 2.4f, -5.99f);
		Engine.Frame();
		Engine.Frame();
		Assert.Equal("D", game.gradeString);
		Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("Game Over"));
		// A D grade hides the bonus button's background, and the click below adds nothing: the
		// score stays 14.
		Assert.False(game.ui.feverBtnBg.activeSelf);
		Engine.Click(game.ui.feverBtn.gameObject);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 2f));
		Assert.Equal(14, User.gameScore);
		Assert.Equal("D", User.gameGrade);
	}

	[Fact]
	public void BackLeavesByGameMode()
	{
		User.SetGameMode(1);
		Open();
		AssertBackGoesTo("StroyMode");
	}
}
