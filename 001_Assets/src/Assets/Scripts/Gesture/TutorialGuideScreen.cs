/*
 * Highlights one screen area for a tutorial step. The public Highlight methods take a widget or an
 * explicit rectangle and pass it to ClipMask. ClipMask pads and clamps the area, moves the mask
 * panel over it and shapes four blocker colliders around it. A show step then places a click
 * arrow, a drag arrow with its drop area, or an explanation label. Unhighlight hides the mask and
 * the helper objects again, and Start calls it so the screen begins hidden.
 */
using System;
using UnityEngine;
using System.Linq;
using DarkTonic.MasterAudio;

/// <summary>
/// Serializable so its four colliders can be assigned in the inspector as a field of the screen.
/// </summary>
[Serializable]
public class ClickEventBlocker
{
	// Fill screen with these invisible boxes, so that gestures are blocked from all other areas
	public BoxCollider topCollider;
	public BoxCollider leftCollider;
	public BoxCollider rightCollider;
	public BoxCollider bottomCollider;
	
	// Make the box clickable by excluding the specified rect area
	public void BlockExcept(Vector3 center, float holeWidth, float holeHeight)
	{
		// Example on a 1920x1080 resolution with the hole centred at (0,0) and sized 200x100: the
		// hole spans x -100..100 and y -50..50, and the top collider covers y 50..540 across the
		// full width.
		float halfHeight = holeHeight/2;
		float halfWidth = holeWidth/2;
		
		float offsetHeightTop = center.y + halfHeight;
		float offsetHeightBottom = center.y - halfHeight;
		
		float offsetWidthLeft = center.x - halfWidth;
		float offsetWidthRight = center.x + halfWidth;
		
		var resolution = Screen.currentResolution;
		var width = resolution.width/2f;
		var height = resolution.height/2f;
		
		float xMin = -width;
		float xMax = width;
		// yMin holds the top screen edge and yMax the bottom, matching the top/bottom argument
		// order of ResizeToBounds.
		float yMin = height;
		float yMax = -height;
		
		// Top and bottom span the full width, and left and right span the full height, overlapping
		// them at the corners; only the hole stays uncovered.
		ResizeToBounds(topCollider, xMin, xMax, yMin, offsetHeightTop);
		ResizeToBounds(leftCollider, xMin, offsetWidthLeft, yMin, yMax);
		ResizeToBounds(rightCollider, offsetWidthRight, xMax, yMin, yMax);
		ResizeToBounds(bottomCollider, xMin, xMax, offsetHeightBottom, yMax);
	}
	
	/// <summary>
	/// Converts edges to centre and size, e.g. left -960, right 960, top 540, bottom 50 gives width
	/// 1920, height 490 and centre (0, 295).
	/// </summary>
	public static void ResizeToBounds(BoxCollider collider, float left, float right, float top, float bottom)
	{
		float width = right - left;
		float height = top - bottom;
		
		float x = (width/2f) + left;
		float y = (height/2f) + bottom;
		
		// The z of centre and size is kept from the collider's existing values.
		collider.center = new Vector3(x, y, collider.center.z);
		collider.size = new Vector3(width, height, collider.size.z);
	}
}

public class TutorialGuideScreen : SingletonMonobehavior<TutorialGuideScreen>
{
	// Pixels away an arrow is from its target
	public float arrowOffset = 15;

	public GameObject guideMask; // self-reference
	public UIPanel maskPanel; // area that doesn't get masked
	/// <summary>
	/// Passed to Utils.ClampRatio as the ratio limit for the padded mask.
	/// </summary>
	const float maskSizeRange = 2;
	/// <summary>
	/// Added to the area's width and height before the ratio clamp.
	/// </summary>
	public Vector2 maskSizePadding;
	
	public ClickEventBlocker clickEventBlocker;

	public Transform clickArrowTrans;
	public Transform dragArrowTrans;
	public DragArea dragArea;

	public GuideExplaination explainationElement;

	public UIButton fullscreenButton;

	public Transform popupExplainsParent;

	public Transform tempDragToPos;

	void Start()
	{
		// Hides the mask and all helpers so nothing shows until a Highlight call.
		Unhighlight();
		fullscreenButton.gameObject.SetActive(false);
	}

	public void Update()
	{
	}
	
	protected void EventBlockerClicked()
	{
	}
	
	public void Unhighlight()
	{
		guideMask.SetActive(false);
		UnHighlightNoMask();
	}
	
	/// <summary>
	/// Hides the arrows, drag area and explanation but leaves the mask in its current state.
	/// </summary>
	void UnHighlightNoMask()
	{
		clickArrowTrans.gameObject.SetActive(false);
		dragArrowTrans.gameObject.SetActive(false);
		dragArea.gameObject.SetActive(false);
		
		explainationElement.gameObject.SetActive(false);
	}

	public void HighlightClickWidget(UIWidget widget)
	{
		var center = Utils.WidgetOffsetFromRoot(widget);
		var width = widget.width;
		var height = widget.height;
		HighlightClickArea(center, width, height);
	}
	
	/// <summary>
	/// ClipMask changes areaWidth and areaHeight by ref, so the arrow is placed using the padded,
	/// clamped height.
	/// </summary>
	public void HighlightClickArea(Vector3 center, float areaWidth, float areaHeight)
	{
		ClipMask(center, ref areaWidth, ref areaHeight);
		ShowClickArea(center, areaHeight);
	}
	
	
	public void HighlightDragWidget(UIWidget widget, Vector3 dragTo, Vector3 dragToSize)
	{
		var center = Utils.WidgetOffsetFromRoot(widget);
		var width = widget.width;
		var height = widget.height;
		HighlightDragArea(center, width, height, dragTo, dragToSize);
	}

	public void HighlightDragArea(Vector3 center, float areaWidth, float areaHeight, Vector3 dragTo, Vector3 dragToSize)
	{
		ClipMask(center, ref areaWidth, ref areaHeight);
		ShowDragArea(center, areaHeight, dragTo, dragToSize);
	}
	
	// Create mask around area to be able to click
	void ClipMask(Vector3 a_center, ref float a_width, ref float a_height)
	{
		guideMask.SetActive(true);
		a_width += maskSizePadding.x;
		a_height += maskSizePadding.y;
		
		// Enforce a maximum ratio
		Utils.ClampRatio(ref a_width, ref a_height, maskSizeRange);
		
		maskPanel.transform.localPosition = a_center;
		maskPanel.SetRect(0,0, a_width, a_height);

		clickEventBlocker.BlockExcept(a_center, a_width, a_height);
	}
	
	/// <summary>
	/// Places the arrow above the area unless that lands too near the top. Example: resolution
	/// height 1080 and arrowOffset 15 give edgePos 510; with centre y 400 and height 100, upPos is
	/// 465, and 465 + 100 &gt; 510, so the arrow goes to y 335 and turns 180 degrees.
	/// </summary>
	void ShowClickArea(Vector3 center, float areaHeight)
	{
		var arrowObj = clickArrowTrans.gameObject;
		arrowObj.SetActive(true);
		
		Vector3 pos;
		var offsetUp = Vector3.up * (areaHeight/2 + arrowOffset);
		var upPos = center + offsetUp;
		
		Quaternion rot = Quaternion.identity;

		var edgePos = Screen.currentResolution.height/2f - 2 * arrowOffset;
		if (upPos.y + areaHeight > edgePos)
		{
			// bottom
			pos = center - offsetUp;
			
			// 180 rotation
			rot = Quaternion.Euler( 0, 0, 180 );
		}
		else
		{
			// top
			pos = upPos;
			rot = Quaternion.identity;
		}
		
		clickArrowTrans.localPosition = pos;
		
		clickArrowTrans.rotation = rot; // global rotation
	}

	void ShowDragArea(Vector3 center, float areaHeight, Vector3 dragTo, Vector3 dragToSize)
	{
		var arrowObj = dragArrowTrans.gameObject;
		arrowObj.SetActive(true);
		
		var dragArrowVec = dragTo - center;
		// The arrow faces along the centre-to-dragTo vector, measured from the right axis about
		// the forward axis.
		var angle = UtilsMath.LookAt2DAngle(dragArrowVec, Vector3.right, Vector3.forward);
		var dragRot = Quaternion.Euler( 0, 0, angle );

		var dragAreaObj = dragArea.gameObject;
		dragAreaObj.SetActive(true);
		
		// Reverse Y if it's too close to the top of the screen
		var sign = Vector3.one;
		// The arrow is offset sideways from the drag direction by half the area height plus
		// arrowOffset.
		var offsetVec = UtilsMath.GetPerpXy(dragArrowVec).normalized;
		var offsetDown = offsetVec * (areaHeight/2 + arrowOffset);
		var downPos = center + offsetDown;
		
		var edgePos = Screen.currentResolution.height/2f - 2 * arrowOffset;
		if (downPos.y + areaHeight > edgePos)
		{
			// top
			downPos = center - offsetDown;
			// When flipped to the other side, y scale -1 mirrors the arrow so it still faces the
			// area.
			sign = new Vector3(1, -1, 1);
		}
		dragArrowTrans.localPosition = downPos;
		
		dragArrowTrans.rotation = dragRot; // global rotation
		dragArrowTrans.localScale = sign;

		// The drop area is placed at dragTo with dragToSize.x and dragToSize.y as its size.
		dragArea.SetArea( dragTo, dragToSize.x, dragToSize.y );
	}

	public void HighlightExplainWidget(UIWidget widget, string explainText)
	{
		var center = Utils.WidgetOffsetFromRoot(widget);
		var width = widget.width;
		var height = widget.height;
		HighlightExplainArea(center, width, height, explainText);
	}

	/// <summary>
	/// The explanation is laid out around the padded, clamped size left by ClipMask, not the size
	/// passed in.
	/// </summary>
	public void HighlightExplainArea(Vector3 center, float areaWidth, float areaHeight, string explainText)
	{
		var localCenter = center;
		ClipMask(localCenter, ref areaWidth, ref areaHeight);

		explainationElement.gameObject.SetActive(true);
		explainationElement.DisplayTextAroundArea(center, areaWidth, areaHeight, explainText);
	}
	
	public UIButton GetFullScreenButton()
	{
		return fullscreenButton;
	}

	/// <summary>
	/// Generates the popup explaination. Doesn't set text. Call DisplayTextAroundArea after generating.
	/// </summary>
	/// <returns>The popup explaination.</returns>
	/// <param name="popupPrefab">Popup prefab.</param>
	public GuidePopupExplaination ShowPopupExplaination(GameObject popupPrefab)
	{
		if (popupPrefab == null)
		{
			string message = "popupPrefab is null!";
			Debug.LogError(message);
			return null;
		}

		// Parented under popupExplainsParent with zero local position and unit scale; each failure
		// logs and returns null.
		GameObject popupExpObj = GameObject.Instantiate( popupPrefab );
		if (popupExpObj == null)
		{
			Debug.LogError("Failed to create explaination object from prefab: " + popupPrefab.name);
			return null;
		}

		GuidePopupExplaination guideExp = popupExpObj.GetComponent<GuidePopupExplaination>();
		if (guideExp == null)
		{
			Debug.LogError("popupExplaination has no GuidePopupExplaination attached");
			return null;
		}

		var trans = popupExpObj.transform;
		trans.parent = popupExplainsParent;
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.one;

		return guideExp;
	}
}
