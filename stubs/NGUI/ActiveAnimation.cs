// Stand-in for NGUI's ActiveAnimation and AnimationOrTween.Direction: plays a clip of a legacy Animation forward or
// in reverse on unscaled time (so a paused game still finishes its UI animations) and runs onFinished at its end.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Forward = 1
	}
}

public class ActiveAnimation : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	Animation mAnim;
	string mClip;
	float mPosition;
	bool mForward;

	public static ActiveAnimation Play(Animation anim, Direction playDirection) { return Play(anim, null, playDirection); }

	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection)
	{
		var aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null)
			aa = anim.gameObject.AddComponent<ActiveAnimation>();
		aa.onFinished.Clear();
		aa.Begin(anim, clipName, playDirection);
		return aa;
	}

	AnimationState State { get { return mAnim == null || mClip == null ? null : mAnim[mClip]; } }

	void Begin(Animation anim, string clipName, Direction playDirection)
	{
		mAnim = anim;
		mClip = clipName ?? (anim.clip != null ? anim.clip.name : null);
		AnimationState state = State;
		mForward = playDirection != Direction.Reverse;
		if (state != null)
		{
			anim.Play(mClip);
			mPosition = mForward ? 0f : state.length;
			state.time = mPosition;
		}
		enabled = true;
	}

	void Update()
	{
		AnimationState state = State;
		if (state != null && state.enabled)
		{
			float step = Time.unscaledDeltaTime * Mathf.Abs(state.speed);
			mPosition = Mathf.Clamp(mPosition + (mForward ? step : -step), 0f, state.length);
			state.time = mPosition;
			if (mForward ? mPosition < state.length : mPosition > 0f)
				return;
			if (!mForward)
				mAnim.Stop(mClip);
		}
		enabled = false;
		EventDelegate.Execute(onFinished);
	}
}
