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

	/// <summary>Registers the scene's builder, loads it and runs its first frame, where Start runs.</summary>
	protected static void Load(string scene, System.Action build)
	{
		Engine.scenes[scene] = build;
		Application.LoadLevel(scene);
		Engine.Frame();
		Engine.Frame();
	}
}
