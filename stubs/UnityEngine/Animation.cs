// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationCurve: a clip plays for its
// length on game time (looping or clamping by its wrap mode); curves evaluate as Hermite splines as Unity's do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;

		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal float startTime;
		internal bool playing;
		internal readonly Animation owner;

		internal AnimationState(Animation owner, AnimationClip clip)
		{
			this.owner = owner;
			this.clip = clip;
			speed = 1f;
			weight = 1f;
		}

		public AnimationClip clip { get; private set; }

		public static implicit operator bool(AnimationState state) { return state != null; }

		public string name { get { return clip.name; } }

		public float length { get { return clip.length; } }

		public float speed { get; set; }

		public float weight { get; set; }

		public bool enabled { get { return playing; } set { playing = value; } }

		public WrapMode wrapMode { get; set; }

		public AnimationBlendMode blendMode { get; set; }

		WrapMode Mode { get { return wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode != WrapMode.Default ? owner.wrapMode : clip.wrapMode; } }

		public float time
		{
			get { return playing ? (Time.time - startTime) * speed : 0f; }
			set { startTime = Time.time - (speed == 0f ? 0f : value / speed); }
		}

		internal bool Running
		{
			get
			{
				if (!playing)
					return false;
				if (Mode == WrapMode.Loop || Mode == WrapMode.PingPong || Mode == WrapMode.ClampForever)
					return true;
				return time < length;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();

		public AnimationClip clip;

		public AnimationClip[] clips = new AnimationClip[0];

		public bool playAutomatically = true;

		public WrapMode wrapMode { get; set; }

		IEnumerable<AnimationState> States
		{
			get
			{
				foreach (AnimationClip c in clips.Concat(new[] { clip }).Where(c => c != null))
					if (!states.Any(s => s.clip == c))
						states.Add(new AnimationState(this, c));
				return states;
			}
		}

		public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }

		public IEnumerator GetEnumerator() { return States.ToList().GetEnumerator(); }

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public bool isPlaying { get { return States.Any(s => s.Running); } }

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.Running;
		}

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null)
				return false;
			Stop();
			s.playing = true;
			s.startTime = Time.time;
			return true;
		}

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers); }

		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers); }

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			AnimationState s = this[animation];
			if (s == null)
				return null;
			float start = Time.time;
			if (queue == QueueMode.CompleteOthers)
				foreach (AnimationState other in States.Where(o => o.Running && o != s))
					start = Mathf.Max(start, other.startTime + other.length / Mathf.Max(other.speed, 0.0001f));
			Stop();
			s.playing = true;
			s.startTime = start;
			return s;
		}

		public void Stop()
		{
			foreach (AnimationState s in States)
				s.playing = false;
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				s.playing = false;
		}

		public void Sample() { }
	}

	[Serializable]
	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		public float time { get; set; }

		public float value { get; set; }

		public float inTangent { get; set; }

		public float outTangent { get; set; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public AnimationCurve() { }

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			if (time >= keys[keys.Length - 1].time)
				return keys[keys.Length - 1].value;
			int i = 0;
			while (time > keys[i + 1].time)
				i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float dt = b.time - a.time, t = (time - a.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}
}
