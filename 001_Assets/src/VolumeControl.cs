using DarkTonic.MasterAudio;
using UnityEngine;

// Keeps the music and sound effect volumes (0 to 1) in PlayerPrefs and applies them through MasterAudio:
// the music to the playlists, the sound effects to the sound groups.
public class VolumeControl : SingletonMonobehavior<VolumeControl>
{
	const string musicVolumeKey = "MusicVolume";
	const string fxVolumeKey = "FxVolume";

	float musicVolume = 1f;
	float fxVolume = 1f;

	/// <summary>
	/// Loads both volumes on wake, defaulting to 1 when no key is stored. Going through the setters
	/// makes MasterAudio match the saved levels from the start.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		setMusicVolume(PlayerPrefs.GetFloat(musicVolumeKey, 1f));
		setFXVolume(PlayerPrefs.GetFloat(fxVolumeKey, 1f));
	}

	public float getMusicVolume()
	{
		return musicVolume;
	}

	public float getFxVolume()
	{
		return fxVolume;
	}

	public void setMusicVolume(float volume)
	{
		musicVolume = volume;
		MasterAudio.PlaylistMasterVolume = volume;
	}

	public void setFXVolume(float volume)
	{
		fxVolume = volume;
		MasterAudio.MasterVolumeLevel = volume;
	}

	/// <summary>
	/// The setters only change memory and MasterAudio, so nothing persists until this writes both
	/// keys.
	/// </summary>
	public void Save()
	{
		PlayerPrefs.SetFloat(musicVolumeKey, musicVolume);
		PlayerPrefs.SetFloat(fxVolumeKey, fxVolume);
		PlayerPrefs.Save();
	}
}
