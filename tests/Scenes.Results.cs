/*
 * Builds the result and login scenes for tests: the score tally screen, the grade screen and the
 * login screen. Each builder adds the scene's script and wires its fields with the shared helpers.
 * The particle is parked under the inactive prefab holder, the score groups start hidden at zero
 * scale, and the grade sprites load into two arrays in one fixed grade order.
 */
using UnityEngine;

public static partial class Scenes
{
	/// <summary>A particle prefab (a ParticleSystem) and the panel it is added under.</summary>
	public static GameObject Particle(GameObject prefabs)
	{
		// The parent is the inactive holder from Prefabs, so the particle object stays inactive
		// along with it.
		var particle = Obj("particle", prefabs);
		particle.AddComponent<ParticleSystem>();
		return particle;
	}

	public static ResultSceneManager ScoreResult()
	{
		var manager = Add<ResultSceneManager>("ResultSceneManager");
		manager.sceneAudioController = Audio("BG", "SCORE");
		manager.particle = Particle(Prefabs());
		manager.particlePanel = Obj("particlePanel");
		manager.gameResultType = Add<UISprite>("gameResultType");
		manager.curtain = Add<UISprite>("curtain");
		manager.gameCharacter = Add<UISprite>("gameCharacter");
		manager.gameResultLabel = Add<UILabel>("gameResultLabel");
		manager.scoreLabel = Add<UILabel>("scoreLabel");
		manager.bonusResultLabel = Add<UILabel>("bonusResultLabel");
		manager.totalScoreLabel = Add<UILabel>("totalScoreLabel");
		manager.gameResult = Obj("gameResult");
		manager.score = Obj("score");
		manager.bonusResult = Obj("bonusResult");
		manager.totalScore = Obj("totalScore");
		// Zero scale keeps each group invisible while its object stays active.
		foreach (var group in new[] { manager.gameResult, manager.score, manager.bonusResult, manager.totalScore })
			group.transform.localScale = Vector3.zero;
		return manager;
	}

	public static ResultManager GradeResult()
	{
		var manager = Add<ResultManager>("ResultManager");
		manager.sceneAudioController = Audio("pass", "fail");
		// Both sprite arrays follow this order. Index 0 is S and index 6 is F in spr_grades and
		// spr_gradeExplains alike.
		string[] grades = { "S", "A", "B", "C", "D", "E", "F" };
		manager.spr_grades = System.Array.ConvertAll(grades, g => Resources.Load<Sprite>("grade_" + g));
		manager.spr_gradeExplains = System.Array.ConvertAll(grades, g => Resources.Load<Sprite>("grade_explain_" + g));
		manager.ui2d_grade = Add<UI2DSprite>("grade");
		manager.ui2d_gradeExplain = Add<UI2DSprite>("gradeExplain");
		manager.spr_pass = Resources.Load<Sprite>("pass");
		manager.spr_fail = Resources.Load<Sprite>("fail");
		manager.ui2d_pass = Add<UI2DSprite>("pass");
		manager.spr_o = Resources.Load<Sprite>("o");
		manager.spr_x = Resources.Load<Sprite>("x");
		// The array holds three slots, ox1 to ox3.
		manager.ui2d_oxs = new[] { Add<UI2DSprite>("ox1"), Add<UI2DSprite>("ox2"), Add<UI2DSprite>("ox3") };
		manager.panel = Obj("panel");
		manager.result = Obj("result");
		manager.spr_lightL = Add<UISprite>("lightL");
		manager.spr_lightR = Add<UISprite>("lightR");
		return manager;
	}
}

public static partial class Scenes
{
	public static LoginSceneManager Login()
	{
		var manager = Add<LoginSceneManager>("LoginSceneManager");
		// The helper adds a UISprite and a UIButtonMessage. A UIButton is added on top of them,
		// and the field holds that UIButton.
		manager.facebookButton = Button("facebookButton", manager, "FacebookLogIn").AddComponent<UIButton>();
		manager.myTexture = Add<UITexture>("myTexture");
		// This button is wired to the manager's handler but is stored in no field.
		Button("challengeButton", manager, "onChallengeClicked");
		return manager;
	}
}
