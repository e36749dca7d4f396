using UnityEngine;

public class ButtonTutorialCalloutBuilder : TutorialCalloutBuilder
{
	private ButtonContext mrd;
	
	// For button-specific things
	private UIButton mre;
	private UISprite mrf;
	
	public ButtonTutorialCalloutBuilder(ButtonContext buttonContext, TutorialCallout tutCallout)
	{
		mrd = buttonContext;
		callout = tutCallout;
	}
	
	public override bool Build()
	{
	
		if (mrd == null)
		{
			return false;
		}
		
		mre = mrd.button;
		if (mre == null)
		{
			return false;
		}
		
		// Set mask position and size
		var root = mre.tweenTarget;
		if (root == null)
		{
			return false;
		}

		callout.MaskPanel.transform.position = root.transform.position;
		if (mrd.maskShape != CalloutMaskShape.Rectangle)
		{
			callout.MaskPanel.clipTexture = Resources.Load( "Textures/HalfCalloutMask" ) as Texture2D;
		}
		
		mrf = root.GetComponent<UISprite>();
		if (mrf == null)
		{
			return false;
		}
		
		callout.MaskPanel.SetRect(0, 0, mrf.width * mrd.overDrawRatio, mrf.height * mrd.overDrawRatio);
		
		// Set callout text
		if (mrf.panel == null)
		{
			Debug.LogError("Button's panel is null: " + mrd.button.gameObject.name);
			return false;
		}

		callout.MessageLabel.text = mrd.message;
		callout.MessageLabel.transform.position = root.transform.position;
		switch (mrd.alignment)
		{
		case UIWidget.Pivot.Top:
		default:
			callout.MessageLabel.transform.localPosition += new Vector3(0, callout.MessageLabel.height + mrf.height/2, 0);
			break;
		case UIWidget.Pivot.Bottom:
			callout.MessageLabel.transform.localPosition += new Vector3(0, - callout.MessageLabel.height - mrf.height, 0);
			break;
		case UIWidget.Pivot.Right:
			callout.MessageLabel.transform.localPosition += new Vector3(callout.MessageLabel.width/2 + mrf.width/2, 0, 0);
			break;
		case UIWidget.Pivot.Left:
			callout.MessageLabel.transform.localPosition += new Vector3(-callout.MessageLabel.width/2 - mrf.width/2, 0, 0);
			break;
		}
		
		if (IsMessageOffscreen())
		{
			ResizeMessageLabel();
		}
		
		// Set callout arrow, if needed
		if (mrd.showArrow)
		{
			callout.Arrow.gameObject.SetActive(true);
			callout.Arrow.transform.position = root.transform.position;
			callout.Arrow.transform.localPosition += new Vector3(0, mrf.height/2, 0);
		}

		if (mrd.waitForDragStart)
		{
			callout.DragFinger.gameObject.SetActive(true);
			callout.DragFinger.transform.position = root.transform.position;
			callout.DragFinger.transform.localPosition += new Vector3(callout.DragFinger.width/4, -callout.DragFinger.height/3, 0);

			// Offset the animation of the finger by its current location so it animates correctly
			var pos = callout.DragFinger.GetComponent<TweenPosition>();
			if (pos != null)
			{
				pos.from = callout.DragFinger.transform.localPosition;
				pos.to = pos.from + new Vector3(-600, 400, 0);
			}
		}
		
		return true;
	}

	public override bool SetScreenBlockers()
	{
		if (mrd == null)
		{
			return false;
		}

		Vector3 widgetCoords = Utils.WidgetOffsetFromRoot(mrf);
		callout.eventBlockers.BlockExcept(mrf.panel.localCorners, widgetCoords, mrf.width, mrf.height);
		return true;
	}

	public override bool SetCallback(EventDelegate.Callback callback)
	{
		if (mrd == null)
		{
			return false;
		}

		if (mrd.waitForDragStart)
		{
			// Make it so that the callback is only called if you drag form the button
			DragDeployDelegate dd = mre.gameObject.AddComponent<DragDeployDelegate>();
			EventDelegate.Set(dd.onDragStart, callback);
		}
		else
		{
			callout.buttonCallback = mre.onClick;
			callout.targetButton = mre;
			mre.onClick = new System.Collections.Generic.List<EventDelegate>();
			EventDelegate.Set(mre.onClick, callback);
		}
		return true;
	}
}
