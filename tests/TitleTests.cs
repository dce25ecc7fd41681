/*
 * Tests the title scene's flow. Loading starts the plugin stub and its session. The touch prompt
 * pulses until a tap, and then the mode buttons appear but ignore clicks until their UIButtons
 * enable. The tests also cover how the mode buttons store the game mode, how open settings block
 * them, how Escape first closes the settings and then quits on Android only, and how pausing ends
 * and restarts the session.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests : TestBase
{
	TitleManager title;

	void OpenTitle()
	{
		Load("title", () => title = Scenes.Title());
		Engine.Run(1f);
		Engine.Tap();
		// The tap starts the button reveal, and story-mode's UIButton enables within 3 seconds.
		Assert.True(Engine.RunUntil(() => title.btn_storyMode.GetComponent<UIButton>().enabled, 3f));
	}

	[Fact]
	public void TitleFlowFromTouchPromptToStoryMode()
	{
		Load("title", () => title = Scenes.Title());
		Assert.Equal(new[] { "InitPlugin", "startApplication" }, IgaworksUnityPluginAOS.calls);
		Engine.Run(0.85f);
		Assert.Equal("startSession", IgaworksUnityPluginAOS.calls.Last());
		Assert.True(title.sceneAudioController.MainBgAudio.isPlaying);
		Engine.Run(0.4f);
		// At 1.25 s the prompt's alpha lies between 0.2 and 0.9. By 1.65 s it is lower, and by
		// 2.45 s it is higher again, so it pulses.
		float low = title.pleaseTouch.alpha;
		Engine.Run(0.4f);
		Assert.InRange(low, 0.2f, 0.9f);
		Assert.True(title.pleaseTouch.alpha < low);
		Engine.Run(0.8f);
		Assert.True(title.pleaseTouch.alpha > low);

		Engine.Tap();
		Engine.Run(0.1f);
		Assert.False(title.btn_storyMode.gameObject.activeSelf);
		Engine.Run(0.75f);
		Assert.True(title.pleaseTouch.alpha < 0.05f);
		Assert.True(title.btn_storyMode.gameObject.activeSelf && title.btn_off.gameObject.activeSelf && title.btn_freeMode.gameObject.activeSelf);
		// The buttons are visible 0.85 s after the tap but still disabled, so this click leaves
		// the scene on title.
		Assert.False(title.btn_storyMode.GetComponent<UIButton>().enabled);
		Engine.Click(title.btn_storyMode.gameObject);
		Assert.Equal("title", Application.loadedLevelName);
		Engine.Run(0.45f);
		// After 0.45 s more, the buttons are fully opaque and enabled, and the next click goes
		// through.
		Assert.Equal(1f, title.btn_freeMode.alpha, 3);
		Assert.True(title.btn_freeMode.GetComponent<UIButton>().enabled);

		Engine.Click(title.btn_storyMode.gameObject);
		Engine.Frame();
		Assert.Equal(1, User.GetGameMode());
		Assert.Equal("StroyMode", Application.loadedLevelName);
	}

	[Fact]
	public void FreeModeButtonStoresModeTwo()
	{
		OpenTitle();
		Engine.Click(title.btn_freeMode.gameObject);
		Engine.Frame();
		Assert.Equal(2, User.GetGameMode());
		Assert.Equal("FreeMode", Application.loadedLevelName);
	}

	[Fact]
	public void OpenSettingsBlockModeButtonsAndBackClosesThenQuits()
	{
		OpenTitle();
		Engine.Click(title.btn_off.gameObject);
		Assert.True(title.setting.enabled);
		Engine.Click(title.btn_storyMode.gameObject);
		Engine.Click(title.btn_freeMode.gameObject);
		Engine.Frame();
		Assert.Equal("title", Application.loadedLevelName);
		// With settings open, both mode clicks are ignored and the mode stays 0.
		Assert.Equal(0, User.GetGameMode());

		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.False(title.setting.enabled);
		Assert.False(Application.quitRequested);
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		// Once the panel is closed, Escape requests quit and ends the session.
		Assert.True(Application.quitRequested);
		Assert.Equal("endSession", IgaworksUnityPluginAOS.calls.Last());
	}

	[Fact]
	public void BackIsAndroidOnlyAndPauseEndsAndRestartsTheSession()
	{
		OpenTitle();
		// On a platform other than Android, Escape is ignored.
		Application.platform = RuntimePlatform.WindowsEditor;
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.False(Application.quitRequested);

		Engine.Pause(true);
		Assert.Equal("endSession", IgaworksUnityPluginAOS.calls.Last());
		Engine.Pause(false);
		Assert.Equal("startSession", IgaworksUnityPluginAOS.calls.Last());
	}
}
