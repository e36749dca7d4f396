/*
 * Places a tutorial callout around any UIWidget. Build puts the mask at the widget's world centre
 * and the label and arrow at its transform position, sizing them from the widget and
 * overDrawRatio. SetScreenBlockers does not cut a hole; it enables the callout's intermediary
 * button and stretches its collider to twice the screen size around the button's origin.
 * SetCallback binds the callback to that button's click, so a click on that collider fires it.
 */
using UnityEngine;

public class WidgetTutorialCalloutBuilder : TutorialCalloutBuilder
{
	private WidgetContext widgetContext;
	
	public WidgetTutorialCalloutBuilder(WidgetContext widgetContext, TutorialCallout tutCallout)
	{
		this.widgetContext = widgetContext;
		callout = tutCallout;
	}
	
	public override bool Build()
	{
		if (widgetContext == null)
		{
			return false;
		}

		// widgetFocus must be set; the null check below tests its game object.
		GameObject highestNeighbor = widgetContext.widgetFocus.gameObject;

		if (highestNeighbor == null)
		{
			return false;
		}

		// Set mask position and size
		callout.MaskPanel.transform.position = widgetContext.widgetFocus.worldCenter;
		if (widgetContext.maskShape != CalloutMaskShape.Rectangle)
		{
			callout.MaskPanel.clipTexture = Resources.Load( "Textures/HalfCalloutMask" ) as Texture2D;
		}
		callout.MaskPanel.SetRect(
			0,
			0,
			widgetContext.widgetFocus.width * widgetContext.overDrawRatio, 
			widgetContext.widgetFocus.height * widgetContext.overDrawRatio);

		// Set callout text
		if (widgetContext.widgetFocus.panel == null)
		{
			Debug.LogError("Widget's panel is null: " + widgetContext.widgetFocus.gameObject.name);
			return false;
		}
		
		callout.MessageLabel.text = widgetContext.message;
		callout.MessageLabel.transform.position = highestNeighbor.transform.position;
		// Same offsets as for buttons, e.g. Top raises the label by a label height of 40 plus half
		// a 100-high widget, which is 90 units.
		switch (widgetContext.alignment)
		{
		case UIWidget.Pivot.Top:
		default:
			callout.MessageLabel.transform.localPosition += new Vector3(0, callout.MessageLabel.height + widgetContext.widgetFocus.height/2, 0);
			break;
		case UIWidget.Pivot.Bottom:
			callout.MessageLabel.transform.localPosition += new Vector3(0, - callout.MessageLabel.height - widgetContext.widgetFocus.height, 0);
			break;
		case UIWidget.Pivot.Right:
			callout.MessageLabel.transform.localPosition += new Vector3(callout.MessageLabel.width/2 + widgetContext.widgetFocus.width/2, 0, 0);
			break;
		case UIWidget.Pivot.Left:
			callout.MessageLabel.transform.localPosition += new Vector3(-callout.MessageLabel.width/2 - widgetContext.widgetFocus.width/2, 0, 0);
			break;
		}

		if (IsMessageOffscreen())
		{
			ResizeMessageLabel();
		}

		// Set callout arrow, if needed
		if (widgetContext.showArrow)
		{
			callout.Arrow.gameObject.SetActive(true);
			callout.Arrow.transform.position = highestNeighbor.transform.position;
			// The arrow is lifted half the widget's height to its top edge.
			callout.Arrow.transform.localPosition += new Vector3(0, widgetContext.widgetFocus.height/2, 0);
		}

		return true;
	}

	public override bool SetScreenBlockers()
	{
		if (widgetContext == null)
		{
			return false;
		}

		Vector3 widgetCoords = Utils.WidgetOffsetFromRoot (widgetContext.widgetFocus);

		var button = callout.intermediaryButton;
		button.enabled = true;

		BoxCollider boxCollider = callout.intermediaryButton.GetComponent<BoxCollider>();
		if (boxCollider == null)
		{
			Debug.LogError("boxCollider null");
			return false;
		}
		// The collider is centred on the button and sized to twice the screen width and height,
		// with zero depth.
		boxCollider.center = Vector3.zero;
		boxCollider.size = new Vector3(Screen.width*2, Screen.height*2, 0);
		
		return true;
	}

	public override bool SetCallback(EventDelegate.Callback callback)
	{
		if (widgetContext == null)
		{
			return false;
		}

		// No original handlers are kept here; EventDelegate.Set replaces whatever the intermediary
		// button's onClick already held with the callback.
		callout.buttonCallback = null;
		EventDelegate.Set(callout.intermediaryButton.onClick, callback);
		return true;
	}
}
