/*
 * Plays the named MasterAudio sound once through PlaySoundAndForget, either on Awake when
 * playOnAwake is set or whenever PlaySound is called.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlaySoundEffect : MonoBehaviour
{
	public string soundEffectName;
	
	public bool playOnAwake = false;
	
	public void Awake()
	{
		if(playOnAwake) PlaySound();
	}

	public void PlaySound()
	{
		if(soundEffectName != null) MasterAudio.PlaySoundAndForget(soundEffectName);
	}
}
