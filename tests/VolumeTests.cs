/*
 * Checks that the VolumeController singleton pushes its levels into every UISceneAudioController
 * that Scenes.Audio creates, and into NGUI's sound volume. It also checks that destroyed
 * controllers are no longer reached, that Mute and Resume keep the stored level, and that
 * temporary mutes silence sources without changing stored values.
 */
using UnityEngine;
using Xunit;

public class VolumeTests : TestBase
{
	static VolumeController Volume { get { return Singleton<VolumeController>.Instance; } }

	/// <summary>
	/// Float comparison is to three decimal places.
	/// </summary>
	static void AssertSources(UISceneAudioController controller, float volume)
	{
		foreach (var source in new[] { controller.GeneralAudio, controller.MainBgAudio, controller.FeverBgAudio, controller.FinishBgAudio, controller.TimeAudio })
			Assert.Equal(volume, source.volume, 3);
	}

	[Fact]
	public void VolumesReachEveryLiveController()
	{
		// The pref is set before the first controller exists, so that controller starts at 0.6.
		PlayerPrefs.SetFloat("SfxVolume", 0.6f);
		var first = Scenes.Audio("BG");
		AssertSources(first, 0.6f);
		var second = Scenes.Audio("BG");
		Volume.SetVolume(VolumeController.VolumeType.Sfx, 0.3f);
		AssertSources(first, 0.3f);
		AssertSources(second, 0.3f);
		Assert.Equal(0.3f, NGUITools.soundVolume, 3);

		Object.Destroy(first.gameObject);
		// Object.Destroy takes effect at the end of the frame, so the frame must pass before the
		// next SetVolume.
		Engine.Frame();
		Volume.SetVolume(VolumeController.VolumeType.Sfx, 0.8f);
		AssertSources(second, 0.8f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void MuteKeepsTheLevelAndResumeRestoresIt()
	{
		Assert.Equal(1f, Volume.GetVolume(VolumeController.VolumeType.Music));
		var controller = Scenes.Audio("BG");
		Volume.SetVolume(VolumeController.VolumeType.Sfx, 0.4f);
		Volume.Mute(VolumeController.VolumeType.Sfx);
		Assert.True(Volume.IsMuted(VolumeController.VolumeType.Sfx));
		AssertSources(controller, 0f);
		// A second Mute while already muted must not lose the stored 0.4.
		Volume.Mute(VolumeController.VolumeType.Sfx);
		Volume.Resume(VolumeController.VolumeType.Sfx);
		AssertSources(controller, 0.4f);

		// Music at 0.05 is not kept through Mute and Resume; it comes back as 1, while 0.04 itself
		// reads as muted.
		Volume.SetVolume(VolumeController.VolumeType.Music, 0.05f);
		Volume.Mute(VolumeController.VolumeType.Music);
		Volume.Resume(VolumeController.VolumeType.Music);
		Assert.Equal(1f, Volume.GetVolume(VolumeController.VolumeType.Music));
		Volume.SetVolume(VolumeController.VolumeType.Music, 0.04f);
		Assert.True(Volume.IsMuted(VolumeController.VolumeType.Music));
	}

	[Fact]
	public void TemporaryMutesZeroListenersWithoutChangingStoredVolumes()
	{
		var controller = Scenes.Audio("BG");
		Volume.SetVolume(VolumeController.VolumeType.Sfx, 0.7f);
		Volume.MuteSFXTemporary();
		AssertSources(controller, 0f);
		Assert.Equal(0.7f, Volume.GetVolume(VolumeController.VolumeType.Sfx), 3);
		Volume.ResumeSFXTemporary();
		AssertSources(controller, 0.7f);

		// Under the all-mute, SetVolume stores 0.5 but the sources stay at 0 until
		// ResumeAllTemorary, even after a further SFX mute.
		Volume.MuteAllTemporary();
		Volume.SetVolume(VolumeController.VolumeType.Sfx, 0.5f);
		AssertSources(controller, 0f);
		Volume.MuteSFXTemporary();
		Volume.ResumeAllTemorary();
		AssertSources(controller, 0.5f);
	}
}
