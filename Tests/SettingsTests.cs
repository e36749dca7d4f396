using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

// The settings screen, entered as the world map's button enters it: the sliders set MasterAudio's volumes and
// VolumeControl saves them for the next start; credits open from it; Google Play stays signed out; the reset wipes
// the player's data and the game starts over. The EULA's agree is remembered.
public class SettingsTests
{
	// The world map's settings button.
	static SettingsScreen Settings()
	{
		// Here, the settings screen is the state on top after the click.
		UICamera.Notify(GameObject.Find("SettingsButton"), "OnClick", null);
		EngineHost.Step(5);
		return StateMachineManager.Instance.CurrentStateNode.State.SpawnInstance.GetComponent<SettingsScreen>();
	}

	static void Click(Component button)
	{
		UICamera.Notify(button.gameObject, "OnClick", null);
		EngineHost.Step(5);
	}

	[Fact]
	public void SlidersSaveTheVolumesAndTheResetStartsOver()
	{
		World.Boot(true);
		string path = EngineHost.PersistentDataPath;
		SettingsScreen settings = Settings();
		Click(settings.googlePlayButton);
		// Sign-in stays refused, and the label keeps its text with the leading space.
		Assert.Equal(" Google Play", settings.googlePlayText.text);
		settings.soundSliders.musicSlider.value = 0.25f;
		settings.soundSliders.soundSlider.value = 0.5f;
		// The music slider sets the playlist volume; the sound slider sets the master volume.
		Assert.Equal(0.25f, MasterAudio.PlaylistMasterVolume);
		Assert.Equal(0.5f, MasterAudio.MasterVolumeLevel);
		Click(settings.creditsButton);
		CreditsScreen credits = StateMachineManager.Instance.CurrentStateNode.State.SpawnInstance.GetComponent<CreditsScreen>();
		Click(credits.exitButton);
		// Exiting credits returns to the same settings screen instance, not a new one.
		Assert.Same(settings, StateMachineManager.Instance.CurrentStateNode.State.SpawnInstance.GetComponent<SettingsScreen>());

		BootTests.Restart(path);
		World.Start();
		// These are the volumes VolumeControl saved, read back after a restart on the same folder.
		Assert.Equal(0.25f, MasterAudio.PlaylistMasterVolume);
		Assert.Equal(0.5f, MasterAudio.MasterVolumeLevel);
		settings = Settings();
		Assert.Equal(0.25f, settings.soundSliders.musicSlider.value);

		PlayerData player = PlayerData.Instance;
		string id = player.PlayFabId;
		// The reset deletes the pfid key at once, before any frame. The next frame is in Startup.
		UICamera.Notify(settings.resetDemoButton.gameObject, "OnClick", null);
		Assert.False(PlayerPrefs.HasKey("pfid"));
		EngineHost.Step(1);
		Assert.Equal("Startup", Application.loadedLevelName);
		// The game gets up to 300 frames to start over into WorldMap.
		for (int frame = 0; frame < 300 && Application.loadedLevelName != "WorldMap"; frame++)
			EngineHost.Step(1);
		Assert.Equal("WorldMap", Application.loadedLevelName);
		// The old PlayerData was destroyed, so Unity's == calls it null.
		Assert.True(player == null);
		// The account id comes back the same although pfid was deleted.
		Assert.Equal(id, PlayerData.Instance.PlayFabId);
		// The reset also returns the music volume to 1.
		Assert.Equal(1f, MasterAudio.PlaylistMasterVolume);
	}

	[Fact]
	public void TheEulaAgreeIsRemembered()
	{
		string path = World.Reset();
		Application.LoadLevel("Global");
		EngineHost.Step(2);
		bool next = false;
		EULAScreen.Show(() => next = true);
		EngineHost.Step(5);
		// Agreeing runs the callback and pops the EULA, so no state is left.
		Click(StateMachineManager.Instance.CurrentStateNode.State.SpawnInstance.GetComponent<EULAScreen>().positiveButton);
		Assert.True(next);
		Assert.Equal(0, StateMachineManager.Instance.getStateDepth());

		BootTests.Restart(path);
		// The agree is read from the prefs saved before the restart.
		Assert.Equal(1, PlayerPrefs.GetInt("agreed_to_eula"));
	}
}
