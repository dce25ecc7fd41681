/*
 * Tests the title scene's settings panel. OpenSettings loads the title, taps past the prompt,
 * waits for btn_off's UIButton to enable and clicks it. The tests then check the sound and
 * vibration toggles against PlayerPrefs, the User flags, the audio controller and the vibration
 * counter. They also check that stored values are read at load, and that the push toggles only
 * swap sprites.
 */
using UnityEngine;
using Xunit;

public class SettingsTests : TestBase
{
	TitleManager title;

	void OpenSettings()
	{
		Load("title", () => title = Scenes.Title());
		Engine.Run(1f);
		Engine.Tap();
		// btn_off opens the panel, but clicks count only once its UIButton is enabled after the
		// tap. The wait gives up after 3 seconds.
		Engine.RunUntil(() => title.btn_off.GetComponent<UIButton>().enabled, 3f);
		Engine.Click(title.btn_off.gameObject);
	}

	[Fact]
	public void SoundAndVibrationTogglesStoreSwapAndSilence()
	{
		OpenSettings();
		// With no stored value, loading the title stores "true" for both sound and vibration.
		Assert.Equal("true", PlayerPrefs.GetString("sound"));
		Assert.Equal("true", PlayerPrefs.GetString("vibration"));
		Assert.True(title.SoundOn.enabled && !title.SoundOff.enabled && title.VibrationOn.enabled);

		// SoundOn's message calls SoundOffCheck, so clicking the lit "on" sprite turns sound off.
		Engine.Click(title.SoundOn.gameObject);
		Assert.Equal("false", PlayerPrefs.GetString("sound"));
		Assert.False(User.isSound);
		Assert.True(title.SoundOff.enabled && !title.SoundOn.enabled);
		Assert.False(title.sceneAudioController.MainBgAudio.isPlaying);
		var general = title.sceneAudioController.GeneralAudio;
		// The one-shot count taken here must stay the same after the play calls below, which shows
		// that muted play calls add no sound.
		int shots = general.oneShots.Count;
		Engine.Click(title.btn_off.gameObject);
		title.sceneAudioController.MainBgPlayLoop(title.sceneAudioController.AudioDatas[0].clip);
		title.sceneAudioController.TimePlayOneShot(title.sceneAudioController.AudioDatas[0].clip);
		Assert.Equal(shots, general.oneShots.Count);
		Assert.False(title.sceneAudioController.MainBgAudio.isPlaying);
		Assert.False(title.sceneAudioController.TimeAudio.isPlaying);

		Engine.Click(title.VibrationOn.gameObject);
		Assert.Equal("false", PlayerPrefs.GetString("vibration"));
		Assert.True(title.VibrationOff.enabled && !title.VibrationOn.enabled);
		User.Vibration();
		// Handheld.vibrations counts vibrations. It stays 0 while vibration is off and reaches 1
		// after one call once it is back on.
		Assert.Equal(0, Handheld.vibrations);
		Engine.Click(title.VibrationOff.gameObject);
		User.Vibration();
		Assert.Equal(1, Handheld.vibrations);

		Engine.Click(title.SoundOff.gameObject);
		Assert.True(User.isSound && title.SoundOn.enabled);
		Assert.True(title.sceneAudioController.MainBgAudio.isPlaying);
	}

	[Fact]
	public void StoredSettingsAreReadAndOnlyTrueCountsAsOn()
	{
		// "yes" is not "true", so sound loads as off. The stored string is left as it was.
		PlayerPrefs.SetString("sound", "yes");
		PlayerPrefs.SetString("vibration", "true");
		Load("title", () => title = Scenes.Title());
		Assert.False(User.isSound);
		Assert.True(title.SoundOff.enabled && !title.SoundOn.enabled);
		Assert.True(User.isVibration);
		Assert.Equal("yes", PlayerPrefs.GetString("sound"));
	}

	[Fact]
	public void PushTogglesSwapSpritesOnlyAndClosedPanelKeepsSprites()
	{
		OpenSettings();
		Engine.Click(title.PushOn.gameObject);
		Assert.True(title.PushOff.enabled && !title.PushOn.enabled);
		Engine.Click(title.PushOff.gameObject);
		Assert.True(title.PushOn.enabled && !title.PushOff.enabled);
		// Neither push click writes a "push" key.
		Assert.False(PlayerPrefs.HasKey("push"));

		// With the panel disabled, SoundOffCheck still stores "false" but leaves the SoundOn
		// sprite as it was.
		title.setting.enabled = false;
		title.SoundOffCheck();
		Assert.Equal("false", PlayerPrefs.GetString("sound"));
		Assert.True(title.SoundOn.enabled);
	}
}
