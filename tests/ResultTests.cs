/*
 * Checks the two result scenes. The score result scene reads User fields set before loading. It
 * rolls its numbers before they settle, shows seconds or points by game type, keeps a per-stage
 * best under Game_GradeNN in PlayerPrefs, and then opens the grade result. The grade result scene
 * reads User.gameGrade, the game mode and CurrentStages. It shows grade, pass-or-fail marks and
 * music, writes NextGameStage on a story-mode pass, and returns to the story map or the free-mode
 * list.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultTests : TestBase
{
	ResultSceneManager scoreResult;
	ResultManager gradeResult;

	void PlayScoreResult(int stage, int gameType, int score, float time)
	{
		User.currentStage = stage;
		User.gameType = gameType;
		User.gameScore = score;
		User.gameTime = time;
		Load("ResultScene", () => scoreResult = Scenes.ScoreResult());
	}

	[Fact]
	public void ScoreResultRollsThenShowsValuesSavesBestAndOpensGradeResult()
	{
		PlayScoreResult(2, 1, 3, 12.5f);
		Engine.Run(1.5f);
		// At 1.5 s the label is still rolling and must not yet show the final value.
		Assert.NotEqual("12,50", scoreResult.gameResultLabel.text);
		Assert.True(Engine.RunUntil(() => scoreResult.gameResultLabel.text == "12,50", 1f));
		Assert.Equal("score_sec_text", scoreResult.gameResultType.spriteName);
		// For stage 2, type 1, score 3 and time 12.5, the expected labels are 36,900 for score and
		// 15,990 for bonus, which sum to the 52,890 total.
		Assert.Equal("12,50", scoreResult.gameResultLabel.text);
		Assert.Equal("36,900", scoreResult.scoreLabel.text);
		Assert.Equal("15,990", scoreResult.bonusResultLabel.text);
		Assert.Equal("52,890", scoreResult.totalScoreLabel.text);
		Assert.Equal(Vector3.one, scoreResult.totalScore.transform.localScale);
		// Stage 2 stores the score, 3, not the time.
		Assert.Equal(3, PlayerPrefs.GetInt("Game_Grade02"));
		Engine.Run(1.9f);
		Assert.Equal("ResultScene", Application.loadedLevelName);
		Engine.Run(0.2f);
		// The hand-off to the grade result falls between the 1.9 s and 2.1 s marks after the value
		// check.
		Assert.Equal("result", Application.loadedLevelName);
	}

	[Fact]
	public void ScoreResultPointsTapAndBackOnlyOnceTheNumbersStand()
	{
		PlayScoreResult(3, 2, 40, 40f);
		// A tap and Escape sent before the numbers stand are expected to do nothing, so the scene
		// is still loaded at 2.6 s.
		Engine.Tap();
		Engine.PressKey(KeyCode.Escape);
		Engine.Run(2.6f);
		Assert.Equal("ResultScene", Application.loadedLevelName);
		Assert.Equal("score_point_text", scoreResult.gameResultType.spriteName);
		Assert.Equal("40", scoreResult.gameResultLabel.text);
		// Once the numbers stand, a tap moves to the grade result within a frame or two.
		Engine.Tap();
		Engine.Run(0.05f);
		Assert.Equal("result", Application.loadedLevelName);

		Engine.Reset();
		User.SetGameMode(1);
		PlayScoreResult(3, 2, 40, 40f);
		Engine.Run(2.6f);
		// In story mode, set by SetGameMode(1), back goes to the story map.
		AssertBackGoesTo("StroyMode");
	}

	[Fact]
	public void BestResultIsKeptPerStageAndStageEightKeepsTheSmallerTime()
	{
		PlayerPrefs.SetInt("Game_Grade05", 50);
		PlayScoreResult(5, 1, 40, 20f);
		Engine.Run(2.6f);
		// A stored best of 50 stays when the new score is 40. A stored 30 is replaced by 40 below.
		Assert.Equal(50, PlayerPrefs.GetInt("Game_Grade05"));
		Engine.Reset();
		PlayerPrefs.SetInt("Game_Grade05", 30);
		PlayScoreResult(5, 1, 40, 20f);
		Engine.Run(2.6f);
		Assert.Equal(40, PlayerPrefs.GetInt("Game_Grade05"));

		// Each tuple is the stored value, the played time and the value expected afterwards. Time
		// 12.9 against 10 keeps 10, 9.5 against 14 stores the truncated 9, and a stored 1 is
		// replaced by 12.
		foreach (var (stored, time, kept) in new[] { (1, 12.9f, 12), (10, 12.9f, 10), (14, 9.5f, 9) })
		{
			Engine.Reset();
			PlayerPrefs.SetInt("Game_Grade08", stored);
			PlayScoreResult(8, 1, 0, time);
			Engine.Run(2.6f);
			Assert.Equal(kept, PlayerPrefs.GetInt("Game_Grade08"));
		}
	}

	void PlayGradeResult(string grade, int mode, int currentStage)
	{
		User.SetGameMode(mode);
		User.gameGrade = grade;
		User.isSound = true;
		PlayerPrefs.SetInt("CurrentStages", currentStage);
		Load("result", () => gradeResult = Scenes.GradeResult());
	}

	[Fact]
	public void GradeResultPassInStoryModeUnlocksTheNextStage()
	{
		PlayGradeResult("A", 1, 4);
		// A pass in story mode at CurrentStages 4 writes NextGameStage 5 as soon as the scene
		// loads.
		Assert.Equal(5, PlayerPrefs.GetInt("NextGameStage"));
		Assert.False(gradeResult.ui2d_pass.enabled);
		Assert.True(Engine.RunUntil(() => gradeResult.ui2d_pass.enabled, 6f));
		Engine.Frame();
		Assert.True(gradeResult.ui2d_gradeExplain.enabled);
		Assert.Equal("grade_A", gradeResult.ui2d_grade.sprite2D.name);
		Assert.Equal("grade_explain_A", gradeResult.ui2d_gradeExplain.sprite2D.name);
		Assert.Equal("pass", gradeResult.ui2d_pass.sprite2D.name);
		Assert.All(gradeResult.ui2d_oxs, ox => Assert.True(ox.enabled && ox.sprite2D.name == "o"));
		Assert.Equal("result", Application.loadedLevelName);
		Engine.Tap();
		Engine.Run(0.05f);
		Assert.Equal("StroyMode", Application.loadedLevelName);
	}

	[Fact]
	public void GradeResultMarksFailsAndFreeModeStoreNothing()
	{
		string[] grades = { "S", "A", "B", "C", "D", "E", "F" };
		// Number of o marks per grade. S to B pass, and C to F fail.
		int[] marks = { 3, 3, 2, 2, 1, 1, 0 };
		for (int i = 0; i < grades.Length; i++)
		{
			Engine.Reset();
			PlayGradeResult(grades[i], 1, 10);
			Engine.RunUntil(() => gradeResult.ui2d_pass.enabled, 6f);
			Assert.Equal(marks[i], gradeResult.ui2d_oxs.Count(ox => ox.sprite2D.name == "o"));
			Assert.Equal(i < 3 ? "pass" : "fail", gradeResult.ui2d_pass.sprite2D.name);
			Assert.Equal(i < 3 ? "pass" : "fail", gradeResult.sceneAudioController.MainBgAudio.clip.name);
			// At CurrentStages 10, no grade writes NextGameStage.
			Assert.False(PlayerPrefs.HasKey("NextGameStage"));
		}

		Engine.Reset();
		PlayGradeResult("C", 1, 4);
		// A failing C writes nothing, and neither does an S in free mode (mode 2). That S returns
		// to the free-mode list about two seconds after the marks show.
		Assert.False(PlayerPrefs.HasKey("NextGameStage"));
		Engine.Reset();
		PlayGradeResult("S", 2, 4);
		Assert.False(PlayerPrefs.HasKey("NextGameStage"));
		Engine.RunUntil(() => gradeResult.ui2d_pass.enabled, 6f);
		Engine.Run(1.9f);
		Assert.Equal("result", Application.loadedLevelName);
		Engine.Run(0.2f);
		Assert.Equal("FreeMode", Application.loadedLevelName);
	}
}
