// Stand-in for NGUI's UITweener: the base of the tweens. While enabled it advances each frame (by deltaTime, or
// unscaledDeltaTime when ignoreTimeScale) over its duration after its delay, samples its factor through its method and
// animation curve, and once played through (style Once) disables itself and runs onFinished with UITweener.current set.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong
	}

	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool begun;
	float waited;
	float factor;
	float direction = 1f;

	float AmountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * direction; } }

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!begun)
		{
			begun = true;
			waited = 0f;
		}
		if (waited < delay)
		{
			waited += delta;
			return;
		}
		factor += AmountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (factor > 1f || factor < 0f)
				factor -= Mathf.FloorToInt(factor);
		}
		else if (style == Style.PingPong)
		{
			if (factor > 1f)
			{
				factor = 2f - factor;
				direction = -direction;
			}
			else if (factor < 0f)
			{
				factor = -factor;
				direction = -direction;
			}
		}
		if (style == Style.Once && (direction > 0f ? factor >= 1f : factor <= 0f))
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor, true);
			enabled = false;
			UITweener previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onFinished);
			}
			finally
			{
				current = previous;
			}
		}
		else
			Sample(factor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		float t = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn:
				t = 1f - Mathf.Cos(t * Mathf.PI / 2f);
				break;
			case Method.EaseOut:
				t = Mathf.Sin(t * Mathf.PI / 2f);
				break;
			case Method.EaseInOut:
				t = (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
				break;
			case Method.BounceIn:
				t = 1f - Bounce(1f - t);
				break;
			case Method.BounceOut:
				t = Bounce(t);
				break;
		}
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(t) : t, isFinished);
	}

	// A ball dropped from 1 that bounces three times before it rests at 0 (given as the height fallen, 0 to 1).
	static float Bounce(float t)
	{
		if (t < 1f / 2.75f)
			return 7.5625f * t * t;
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	internal void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void ResetToBeginning()
	{
		begun = false;
		factor = direction < 0f ? 1f : 0f;
		Sample(factor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	// Adds a tween of type T to the object (or takes the one there outside any tween group) and starts it from the top.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = null;
		foreach (T t in go.GetComponents<T>())
		{
			if (t.tweenGroup == 0)
			{
				comp = t;
				break;
			}
		}
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.begun = false;
		comp.duration = duration;
		comp.factor = 0f;
		comp.direction = 1f;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}

	// A tween begun with no duration lands on its end value at once.
	internal void FinishIfInstant()
	{
		if (duration > 0f)
			return;
		Sample(1f, true);
		enabled = false;
	}
}
