using UnityEngine;

public class WidgetTutorialCalloutBuilder : TutorialCalloutBuilder
{
	private WidgetContext mrc;
	
	public WidgetTutorialCalloutBuilder(WidgetContext widgetContext, TutorialCallout tutCallout)
	{
		mrc = widgetContext;
		callout = tutCallout;
	}
	
	public override bool Build()
	{
		if (mrc == null)
		{
			return false;
		}

		GameObject highestNeighbor = mrc.widgetFocus.gameObject;

		if (highestNeighbor == null)
		{
			return false;
		}

		// Set mask position and size
		callout.MaskPanel.transform.position = mrc.widgetFocus.worldCenter;
		if (mrc.maskShape != CalloutMaskShape.Rectangle)
		{
			callout.MaskPanel.clipTexture = Resources.Load( "Textures/HalfCalloutMask" ) as Texture2D;
		}
		callout.MaskPanel.SetRect(
			0,
			0,
			mrc.widgetFocus.width * mrc.overDrawRatio, 
			mrc.widgetFocus.height * mrc.overDrawRatio);

		// Set callout text
		if (mrc.widgetFocus.panel == null)
		{
			Debug.LogError("Widget's panel is null: " + mrc.widgetFocus.gameObject.name);
			return false;
		}
		
		callout.MessageLabel.text = mrc.message;
		callout.MessageLabel.transform.position = highestNeighbor.transform.position;
		switch (mrc.alignment)
		{
		case UIWidget.Pivot.Top:
		default:
			callout.MessageLabel.transform.localPosition += new Vector3(0, callout.MessageLabel.height + mrc.widgetFocus.height/2, 0);
			break;
		case UIWidget.Pivot.Bottom:
			callout.MessageLabel.transform.localPosition += new Vector3(0, - callout.MessageLabel.height - mrc.widgetFocus.height, 0);
			break;
		case UIWidget.Pivot.Right:
			callout.MessageLabel.transform.localPosition += new Vector3(callout.MessageLabel.width/2 + mrc.widgetFocus.width/2, 0, 0);
			break;
		case UIWidget.Pivot.Left:
			callout.MessageLabel.transform.localPosition += new Vector3(-callout.MessageLabel.width/2 - mrc.widgetFocus.width/2, 0, 0);
			break;
		}

		if (IsMessageOffscreen())
		{
			ResizeMessageLabel();
		}

		// Set callout arrow, if needed
		if (mrc.showArrow)
		{
			callout.Arrow.gameObject.SetActive(true);
			callout.Arrow.transform.position = highestNeighbor.transform.position;
			callout.Arrow.transform.localPosition += new Vector3(0, mrc.widgetFocus.height/2, 0);
		}

		return true;
	}

	public override bool SetScreenBlockers()
	{
		if (mrc == null)
		{
			return false;
		}

		Vector3 widgetCoords = Utils.WidgetOffsetFromRoot (mrc.widgetFocus);

		var button = callout.intermediaryButton;
		button.enabled = true;

		BoxCollider boxCollider = callout.intermediaryButton.GetComponent<BoxCollider>();
		if (boxCollider == null)
		{
			Debug.LogError("boxCollider null");
			return false;
		}
		boxCollider.center = Vector3.zero;
		boxCollider.size = new Vector3(Screen.width*2, Screen.height*2, 0);
		
		return true;
	}

	public override bool SetCallback(EventDelegate.Callback callback)
	{
		if (mrc == null)
		{
			return false;
		}

		callout.buttonCallback = null;
		EventDelegate.Set(callout.intermediaryButton.onClick, callback);
		return true;
	}
}
