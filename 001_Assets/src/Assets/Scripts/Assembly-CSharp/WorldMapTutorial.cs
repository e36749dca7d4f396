/*
 * Base class for world-map tutorials. A subclass implements NextStep and tracks its progress in
 * step, using these helpers to find buttons and widgets by GameObject name and to show callouts.
 * Every lookup returns null when the object or component is absent, so callers must check before
 * use. The two Show methods copy their arguments into a WidgetContext or ButtonContext and pass it
 * to TutorialCallout.Show with false.
 */
using UnityEngine;

abstract class WorldMapTutorial : MonoBehaviour
{
	protected abstract void NextStep();
	protected int step = 0;

	protected UIButton GetWorldMapButton(string name)
	{
		GameObject buttonObject = GameObject.Find(name);
		if (buttonObject == null)
		{
			return null;
		}
		return buttonObject.GetComponent<UIButton>();
	}

	/// <summary>
	/// Returns the widget on the button's tweenTarget, not one on the named object itself, and
	/// returns null when the object has no UIButton.
	/// </summary>
	protected UIWidget GetWorldMapButtonWidget(string name)
	{
		GameObject buttonObject = GameObject.Find(name);
		if (buttonObject == null)
		{
			return null;
		}
		UIButton button = buttonObject.GetComponent<UIButton>();
		return GetWorldMapWidget(button);
	}

	protected UIWidget GetWorldMapWidget(UIButton button)
	{
		if (button == null || button.tweenTarget == null)
		{
			return null;
		}
		return button.tweenTarget.GetComponent<UIWidget>();
	}

	/// <summary>
	/// Unlike the button variant, this takes the UIWidget directly from the named object.
	/// </summary>
	protected UIWidget GetWorldMapWidget(string name)
	{
		GameObject widgetObject = GameObject.Find(name);
		if (widgetObject == null)
		{
			return null;
		}
		return widgetObject.GetComponent<UIWidget>();
	}

	/// <summary>
	/// Only widget callouts take a mask shape, which defaults to Rectangle; UpgradeTutorial passes
	/// Circle for the level label.
	/// </summary>
	protected void ShowTutorialCallout(string message, UIWidget widget, EventDelegate.Callback onClickCallback = null, float overDrawRatio = 1f, UIWidget.Pivot alignment = UIWidget.Pivot.Top, CalloutMaskShape maskShape = CalloutMaskShape.Rectangle)
	{
		WidgetContext context = new WidgetContext();
		context.message = message;
		context.widgetFocus = widget;
		context.alignment = alignment;
		context.overDrawRatio = overDrawRatio;
		context.onClickCallback = onClickCallback;
		context.maskShape = maskShape;
		TutorialCallout.Show(context, false);
	}

	protected void ShowButtonCallout(string message, UIButton button, EventDelegate.Callback onClickCallback = null, float overDrawRatio = 1f, UIWidget.Pivot alignment = UIWidget.Pivot.Top)
	{
		ButtonContext context = new ButtonContext();
		context.message = message;
		context.button = button;
		context.alignment = alignment;
		context.overDrawRatio = overDrawRatio;
		context.onClickCallback = onClickCallback;
		TutorialCallout.Show(context, false);
	}
}
