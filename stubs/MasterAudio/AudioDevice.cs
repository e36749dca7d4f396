// Stand-in for the sound device behind MasterAudio: a hidden object (made on demand, kept across scene loads, made anew
// after the engine is reset) that keeps the playlist, its clips, the paused buses, the playlist volume (fading over real
// time) and the sounds played in order, a delayed sound once its delay is over.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	internal sealed class Speaker : MonoBehaviour
	{
		internal class Sound
		{
			public string name;
			public Transform source;
			public float delay;
		}

		static Speaker current;
		internal readonly List<string> played = new List<string>();
		internal readonly List<Sound> waiting = new List<Sound>();
		internal readonly HashSet<string> pausedBuses = new HashSet<string>();
		internal readonly List<string> queued = new List<string>();
		internal string playlist, clip;
		internal float volume = 1f, playlistMasterVolume = 1f, masterVolume = 1f;
		float fadeFrom, fadeTo, fadeTime, fadeElapsed;

		internal static bool Exists { get { return current != null; } }

		internal static Speaker Current
		{
			get
			{
				if (current == null)
				{
					var go = new GameObject("MasterAudio");
					go.hideFlags = HideFlags.HideAndDontSave;
					DontDestroyOnLoad(go);
					current = go.AddComponent<Speaker>();
				}
				return current;
			}
		}

		internal void Play(string name, Transform source, float delay)
		{
			if (delay > 0f)
				waiting.Add(new Sound { name = name, source = source, delay = delay });
			else
				played.Add(name);
		}

		internal void Stop(Predicate<Sound> match)
		{
			waiting.RemoveAll(match);
		}

		internal void Fade(float target, float time)
		{
			fadeFrom = volume;
			fadeTo = target;
			fadeTime = time;
			fadeElapsed = 0f;
			if (time <= 0f)
				volume = target;
		}

		void Update()
		{
			foreach (Sound s in waiting.ToArray())
			{
				s.delay -= Time.unscaledDeltaTime;
				if (s.delay > 0f)
					continue;
				waiting.Remove(s);
				played.Add(s.name);
			}
			if (fadeElapsed < fadeTime)
			{
				fadeElapsed = Mathf.Min(fadeElapsed + Time.unscaledDeltaTime, fadeTime);
				volume = Mathf.Lerp(fadeFrom, fadeTo, fadeElapsed / fadeTime);
			}
		}
	}
}
