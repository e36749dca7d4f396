// Stand-in for NGUI's UIPlayTween: Play(forward) plays the tweens of its tween group on its target (with its children
// when includeChildren), from their start when resetOnPlay, and runs onFinished once all of them have finished.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public bool includeChildren;
	public bool resetOnPlay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	int pending;

	public void Play(bool forward)
	{
		GameObject target = tweenTarget != null ? tweenTarget : gameObject;
		if (!target.activeInHierarchy)
			return;
		UITweener[] tweens = includeChildren ? target.GetComponentsInChildren<UITweener>() : target.GetComponents<UITweener>();
		pending = 0;
		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup != tweenGroup)
				continue;
			tw.Play(forward);
			if (resetOnPlay)
				tw.ResetToBeginning();
			EventDelegate.Add(tw.onFinished, new EventDelegate(OnTweenFinished) { oneShot = true });
			pending++;
		}
	}

	void OnTweenFinished()
	{
		if (pending > 0 && --pending == 0)
			EventDelegate.Execute(onFinished);
	}
}
