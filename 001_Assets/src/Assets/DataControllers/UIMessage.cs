/*
 * Shows one text label at a time on a chosen widget: it rises and fades in, stays for the
 * context's duration, then fades out and is destroyed. currentContext (the pending or shown
 * request), curMessage (the live label) and activeMessages (whether a label exists) are shared
 * static state. A new request while a label is shown fades that label out first, and LaunchNew
 * then shows the stored request.
 */
using UnityEngine;

public class UIMessage : SingletonMonobehavior<UIMessage>
{
	public const float DurationShort = 3.0f;
	public const float DurationLong = 10.0f;
	public GameObject prefab;
	private bool activeMessages;
	private static Context currentContext;
	private static GameObject curMessage;

	public class Context
	{
		public string text;
		public UIWidget widget;
		public float duration = DurationShort;

		public Context(string message, UIWidget uiElement, float time = DurationShort)
		{
			text = message;
			widget = uiElement;
			duration = time;
		}
	}

	public static void ClearAllMessages()
	{
		SingletonMonobehavior<UIMessage>.Instance.StopAllCoroutines();
		if (Instance.activeMessages)
		{
			Destroy(curMessage);
		}
		Instance.activeMessages = false;
		currentContext = null;
	}

	public static void Show(Context messageContext)
	{
		// While a label exists, a request is dropped if its alpha tween is still running, or if
		// curMessage is already null because a replacement fade has begun.
		if (SingletonMonobehavior<UIMessage>.Instance.activeMessages)
		{
			if (curMessage != null)
			{
				TweenAlpha anim = curMessage.gameObject.GetComponent<TweenAlpha>();
				if (anim.enabled)
				{
					return;
				}
				// Cancels the pending HideMessage so it cannot start a second fade on this label.
				SingletonMonobehavior<UIMessage>.Instance.StopAllCoroutines();
				currentContext = new Context(messageContext.text, messageContext.widget, messageContext.duration);
				EventDelegate.Add(anim.onFinished, SingletonMonobehavior<UIMessage>.Instance.LaunchNew);
				anim.enabled = true;
				// The fade-in ran for 1 second, so this reverse fade lasts 0.5 seconds.
				anim.duration *= 0.5f;
				anim.PlayReverse();
				curMessage = null;
			}
			return;
		}
		currentContext = new Context(messageContext.text, messageContext.widget, messageContext.duration);
		Launch();
	}

	private static void Launch()
	{
		// With no widget, nothing is shown and activeMessages is left as it was.
		if (currentContext.widget == null)
			return;
		UIMessage instance = SingletonMonobehavior<UIMessage>.Instance;
		instance.activeMessages = true;
		GameObject gameObject = Instantiate(SingletonMonobehavior<UIMessage>.Instance.prefab);
		curMessage = gameObject;
		Transform transform = curMessage.transform;
		Transform component = currentContext.widget.gameObject.transform;
		transform.parent = component;
		curMessage.transform.localScale = Vector3.one;
		UILabel component2 = curMessage.GetComponent<UILabel>();
		component2.text = currentContext.text;
		curMessage.transform.localPosition = Vector3.zero;
		// Rises from the widget's centre by 55% of its height, e.g. 22 units for a 40-high widget,
		// over 1 second.
		TweenPosition tweenPosition = TweenPosition.Begin(curMessage, 1f, new Vector3(0f, currentContext.widget.height * 0.55f, 0f));
		tweenPosition.animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		TweenAlpha tweenAlpha = TweenAlpha.Begin(curMessage, 1f, 1f);
		tweenAlpha.from = 0f;
		UIMessage instance2 = SingletonMonobehavior<UIMessage>.Instance;
		// Fade-out starts after the context's duration, 3 seconds by default.
		instance2.InvokeAsCoroutine(HideMessage, currentContext.duration);
	}

	public void FinishFade()
	{
		activeMessages = false;
		Destroy(UITweener.current.gameObject);
	}

	public void LaunchNew()
	{
		Destroy(UITweener.current.gameObject);
		activeMessages = false;
		Show(currentContext);
	}

	private static void HideMessage()
	{
		if (curMessage == null)
			return;
		TweenAlpha tweenAlpha2 = curMessage.gameObject.GetComponent<TweenAlpha>();
		if (tweenAlpha2 != null)
		{
			EventDelegate.Add(tweenAlpha2.onFinished, SingletonMonobehavior<UIMessage>.Instance.FinishFade);
			tweenAlpha2.enabled = true;
			tweenAlpha2.duration *= 0.5f;
			tweenAlpha2.PlayReverse();
		}
	}
}
