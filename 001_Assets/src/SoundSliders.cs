/*
 * Binds the music and sound sliders to VolumeControl; InitializeSliders must run before the
 * sliders do anything.
 */
using UnityEngine;

public class SoundSliders : MonoBehaviour 
{
	public UISlider musicSlider;
	public UISlider soundSlider;

	public void InitializeSliders()
	{
		if(soundSlider)
		{
			// The stored volume is set before the listener is added, so loading it is not written
			// straight back.
			soundSlider.value = SingletonMonobehavior<VolumeControl>.Instance.getFxVolume();
			EventDelegate.Add(soundSlider.onChange, OnSoundChanged);
		}
		if(musicSlider)
		{
			musicSlider.value = SingletonMonobehavior<VolumeControl>.Instance.getMusicVolume();
			EventDelegate.Add(musicSlider.onChange, OnMusicChanged);
		}
	}	
	
	void OnSoundChanged()
	{
		// The slider value is passed to VolumeControl unchanged.
		float vol = soundSlider.value;
		SingletonMonobehavior<VolumeControl>.Instance.setFXVolume(vol);
	}
	
	void OnMusicChanged()
	{
		float vol = musicSlider.value;
		SingletonMonobehavior<VolumeControl>.Instance.setMusicVolume(vol);
	}
}
