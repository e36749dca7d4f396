// Stand-in for DarkTonic's MasterAudio: its static API as the game calls it. Sound is a device here (AudioDevice.cs):
// it keeps the playlist, the queued clips, the paused buses, the playlist volume and what was played; nothing sounds.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		public static void PlaySound(string sType)
		{
			Speaker.Current.Play(sType, null, 0f);
		}

		public static void PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			Speaker.Current.Play(sType, null, delaySoundTime);
		}

		public static void PlaySound3DAndForget(string sType, Transform sourceTrans = null, bool attachToSource = false, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			Speaker.Current.Play(sType, sourceTrans, delaySoundTime);
		}

		public static void PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
		{
			Speaker.Current.Play(sType, sourceTrans, delaySoundTime);
		}

		// Stopping and unpausing need no device: where there is none, nothing waits to sound and no bus is paused.
		public static void StopAllOfSound(string sType)
		{
			if (Speaker.Exists)
				Speaker.Current.Stop(s => s.name == sType);
		}

		public static void StopAllSoundsOfTransform(Transform sourceTrans)
		{
			if (Speaker.Exists)
				Speaker.Current.Stop(s => s.source == sourceTrans);
		}

		public static void PauseBus(string busName)
		{
			Speaker.Current.pausedBuses.Add(busName);
		}

		public static void UnpauseBus(string busName)
		{
			if (Speaker.Exists)
				Speaker.Current.pausedBuses.Remove(busName);
		}

		public static void StartPlaylist(string playlistName)
		{
			Speaker s = Speaker.Current;
			s.playlist = playlistName;
			s.clip = null;
			s.queued.Clear();
		}

		public static void TriggerPlaylistClip(string clipName)
		{
			Speaker.Current.clip = clipName;
		}

		public static void QueuePlaylistClip(string clipName)
		{
			Speaker.Current.queued.Add(clipName);
		}

		public static float PlaylistMasterVolume
		{
			get { return Speaker.Current.playlistMasterVolume; }
			set { Speaker.Current.playlistMasterVolume = value; }
		}

		public static float MasterVolumeLevel
		{
			get { return Speaker.Current.masterVolume; }
			set { Speaker.Current.masterVolume = value; }
		}

		public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
		{
			Speaker.Current.Fade(targetVolume, fadeTime);
		}
	}
}
