using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestCulture
{
	/// <summary>Tests run under the invariant culture.</summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	public static void Init()
	{
		System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
	}
}

/// <summary>Each test starts from a fresh player: a reset engine and no game singletons.</summary>
public abstract class TestBase
{
	protected TestBase()
	{
		Engine.Reset();
		foreach (var type in new[] { typeof(Singleton<UserDataManager>), typeof(Singleton<VolumeController>) })
			type.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	protected static UserDataManager User { get { return Singleton<UserDataManager>.Instance; } }

	/// <summary>Waits for the finish button the game builds, then taps it that many times, a frame apart.</summary>
	protected static void TapFinish(int taps)
	{
		Assert.True(Engine.RunUntil(() => GameObject.Find("FinishButton(Clone)") != null, 8f));
		for (int i = 0; i < taps; i++) { Engine.Click(GameObject.Find("FinishButton(Clone)").transform.Find("Button").gameObject); Engine.Frame(); }
	}

	/// <summary>What the game's private GetComboToScore pays for each combo.</summary>
	protected static int[] ComboPays(object game, params int[] combos)
	{
		var pay = game.GetType().GetMethod("GetComboToScore", BindingFlags.NonPublic | BindingFlags.Instance);
		return System.Array.ConvertAll(combos, c => (int)pay.Invoke(game, new object[] { c }));
	}

	/// <summary>Time runs out: the game says so, then stores a score of 0 and grade F and opens the result.</summary>
	protected static void AssertTimeOut(UILabel message, string text, float within)
	{
		Assert.True(Engine.RunUntil(() => message.text == text, within));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "ResultScene", 7f));
		Assert.Equal(0, User.gameScore);
		Assert.Equal("F", User.gameGrade);
	}

	/// <summary>Back on Android leaves for the given menu.</summary>
	protected static void AssertBackGoesTo(string scene)
	{
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.Equal(scene, Application.loadedLevelName);
	}

	/// <summary>Registers the scene's builder, loads it and runs its first frame, where Start runs.</summary>
	protected static void Load(string scene, System.Action build)
	{
		Engine.scenes[scene] = build;
		Application.LoadLevel(scene);
		Engine.Frame();
		Engine.Frame();
	}
}
