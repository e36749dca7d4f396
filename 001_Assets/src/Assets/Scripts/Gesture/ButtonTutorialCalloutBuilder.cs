/*
 * Places a tutorial callout around a UIButton. Build reads the button's tween target and the
 * UISprite on it, then positions and sizes the shared callout's mask, message label, arrow and
 * optional drag finger. SetScreenBlockers and SetCallback reuse the button and sprite that Build
 * stores, so Build must run first and succeed. The callback then either fires when a drag starts
 * on the button or takes the place of the button's click handlers.
 */
using UnityEngine;

public class ButtonTutorialCalloutBuilder : TutorialCalloutBuilder
{
	private ButtonContext buttonContext;
	
	// For button-specific things
	private UIButton button;
	/// <summary>
	/// The sprite on the tween target; its width and height size the mask, offset the label, arrow
	/// and finger, and define the hole left open by the screen blockers.
	/// </summary>
	private UISprite buttonSprite;
	
	public ButtonTutorialCalloutBuilder(ButtonContext buttonContext, TutorialCallout tutCallout)
	{
		this.buttonContext = buttonContext;
		callout = tutCallout;
	}
	
	/// <summary>
	/// Returns false at the first missing piece (context, button, tween target, sprite or panel),
	/// so a false result can leave the callout partly set up.
	/// </summary>
	public override bool Build()
	{
	
		if (buttonContext == null)
		{
			return false;
		}
		
		button = buttonContext.button;
		if (button == null)
		{
			return false;
		}
		
		// Set mask position and size
		var root = button.tweenTarget;
		if (root == null)
		{
			return false;
		}

		// The mask, label, arrow and finger all start at the tween target's world position; each
		// then adds its own offset in local space.
		callout.MaskPanel.transform.position = root.transform.position;
		// Only a non-Rectangle shape loads the half mask texture; a Rectangle keeps whatever clip
		// texture the panel already had.
		if (buttonContext.maskShape != CalloutMaskShape.Rectangle)
		{
			callout.MaskPanel.clipTexture = Resources.Load( "Textures/HalfCalloutMask" ) as Texture2D;
		}
		
		buttonSprite = root.GetComponent<UISprite>();
		if (buttonSprite == null)
		{
			return false;
		}
		
		// The mask is the sprite size scaled by overDrawRatio, e.g. a 120x60 sprite with ratio 1.5
		// gives a 180x90 mask.
		callout.MaskPanel.SetRect(0, 0, buttonSprite.width * buttonContext.overDrawRatio, buttonSprite.height * buttonContext.overDrawRatio);
		
		// Set callout text
		if (buttonSprite.panel == null)
		{
			Debug.LogError("Button's panel is null: " + buttonContext.button.gameObject.name);
			return false;
		}

		callout.MessageLabel.text = buttonContext.message;
		callout.MessageLabel.transform.position = root.transform.position;
		// Top and any unlisted pivot raise the label by its height plus half the sprite height,
		// e.g. 40 + 30 = 70 for a 60-high sprite; Bottom lowers it by the label height plus the
		// full sprite height.
		switch (buttonContext.alignment)
		{
		case UIWidget.Pivot.Top:
		default:
			callout.MessageLabel.transform.localPosition += new Vector3(0, callout.MessageLabel.height + buttonSprite.height/2, 0);
			break;
		case UIWidget.Pivot.Bottom:
			callout.MessageLabel.transform.localPosition += new Vector3(0, - callout.MessageLabel.height - buttonSprite.height, 0);
			break;
		case UIWidget.Pivot.Right:
			callout.MessageLabel.transform.localPosition += new Vector3(callout.MessageLabel.width/2 + buttonSprite.width/2, 0, 0);
			break;
		case UIWidget.Pivot.Left:
			callout.MessageLabel.transform.localPosition += new Vector3(-callout.MessageLabel.width/2 - buttonSprite.width/2, 0, 0);
			break;
		}
		
		// Checked only after the alignment offset, so the resize sees the label's final position.
		if (IsMessageOffscreen())
		{
			ResizeMessageLabel();
		}
		
		// Set callout arrow, if needed
		if (buttonContext.showArrow)
		{
			callout.Arrow.gameObject.SetActive(true);
			callout.Arrow.transform.position = root.transform.position;
			// Lifted half a sprite height so the arrow sits at the button's top edge.
			callout.Arrow.transform.localPosition += new Vector3(0, buttonSprite.height/2, 0);
		}

		if (buttonContext.waitForDragStart)
		{
			callout.DragFinger.gameObject.SetActive(true);
			callout.DragFinger.transform.position = root.transform.position;
			callout.DragFinger.transform.localPosition += new Vector3(callout.DragFinger.width/4, -callout.DragFinger.height/3, 0);

			// Offset the animation of the finger by its current location so it animates correctly
			var pos = callout.DragFinger.GetComponent<TweenPosition>();
			if (pos != null)
			{
				// from is read after the offset above, so the tween starts where the finger was
				// placed and ends 600 units left of and 400 above it.
				pos.from = callout.DragFinger.transform.localPosition;
				pos.to = pos.from + new Vector3(-600, 400, 0);
			}
		}
		
		return true;
	}

	/// <summary>
	/// Uses buttonSprite, which only Build assigns.
	/// </summary>
	public override bool SetScreenBlockers()
	{
		if (buttonContext == null)
		{
			return false;
		}

		Vector3 widgetCoords = Utils.WidgetOffsetFromRoot(buttonSprite);
		callout.eventBlockers.BlockExcept(buttonSprite.panel.localCorners, widgetCoords, buttonSprite.width, buttonSprite.height);
		return true;
	}

	public override bool SetCallback(EventDelegate.Callback callback)
	{
		if (buttonContext == null)
		{
			return false;
		}

		if (buttonContext.waitForDragStart)
		{
			// Make it so that the callback is only called if you drag form the button
			DragDeployDelegate dd = button.gameObject.AddComponent<DragDeployDelegate>();
			// With a drag start required, the callback is bound to the new component's
			// onDragStart, and the button's onClick is left untouched.
			EventDelegate.Set(dd.onDragStart, callback);
		}
		else
		{
			// The existing onClick list is kept on the callout with its button, then replaced by a
			// fresh list holding only the tutorial callback, so a click runs the callback instead
			// of the original handlers.
			callout.buttonCallback = button.onClick;
			callout.targetButton = button;
			button.onClick = new System.Collections.Generic.List<EventDelegate>();
			EventDelegate.Set(button.onClick, callback);
		}
		return true;
	}
}
