/*
 * Checks the two opening scenes: the intro waits for a tap before opening MainScene, and MainScene
 * opens StroyMode after three seconds.
 */
using UnityEngine;
using Xunit;

public class StartTests : TestBase
{
	[Fact]
	public void IntroTapOpensMainScene()
	{
		Load("intro", () => Scenes.Add<IntroManager>("IntroManager"));
		Engine.Run(1f);
		Assert.Equal("intro", Application.loadedLevelName);
		Engine.Tap();
		Engine.Run(0.1f);
		Assert.Equal("MainScene", Application.loadedLevelName);
	}

	[Fact]
	public void LoadingScreenOpensStoryModeAfterThreeSeconds()
	{
		Load("MainScene", () => Scenes.Add<mainManager>("mainManager"));
		Engine.Run(2.9f);
		Assert.Equal("MainScene", Application.loadedLevelName);
		// The run has reached 3.1 s, just past the 3-second switch.
		Engine.Run(0.2f);
		Assert.Equal("StroyMode", Application.loadedLevelName);
	}
}
