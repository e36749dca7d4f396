/*
 * Plain data holders that describe a focus target: a widget, a button or a world-space object with
 * its bounds and camera. They share message text, screen order, a click callback, arrow, mask
 * shape, alignment and overdraw settings. ControlPointContextData pairs a player id with a control
 * point id.
 */
using UnityEngine;

public abstract class Context {
	public string message;
	public int screenOrder;
	public EventDelegate.Callback onClickCallback;
	public bool showArrow;
	public CalloutMaskShape maskShape = CalloutMaskShape.Rectangle;
	public UIWidget.Pivot alignment = UIWidget.Pivot.Top;
	public float overDrawRatio = 1f;
}

public class WidgetContext : Context {
	public UIWidget widgetFocus;
}

public class ButtonContext : Context {
	public bool waitForDragStart;
	public UIButton button;
}
public class WorldSpaceObjectContext : Context {
	public Rect screenBounds;
	public Camera camera;
	public GameObject gameObj;
	public Rect objectBounds;
}

public class ControlPointContextData
{
	[HideInNormalInspector]
	public int playerId;
	[HideInNormalInspector]
	public int controlPointId;

	public ControlPointContextData( int playerId, int controlPointId)
	{
		this.playerId = playerId;
		this.controlPointId = controlPointId;
	}
}
