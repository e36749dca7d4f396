/*
 * Routes IT_Gesture touch and drag events to scene objects. On touch down it raycasts from the
 * camera found at scene load and remembers the Clickable it hit, which then gets OnTouchUp at the
 * next touch up. A touch up with no clicked object and no drag during the gesture raises
 * onNothingTouched. Drag events go to a stack of Dragable receivers, and only the top one is
 * subscribed. takeDraggingFocus pushes, releaseDraggingFocus pops only the top and resubscribes
 * the one beneath, and clearDraggingFocus empties the stack.
 */
using System.Collections.Generic;
using Triggers;
using UnityEngine;

public class InputManager : InitializationSingleton<InputManager>
{
	public interface Clickable
	{
		void OnTouchDown(Vector2 touch);

		void OnTouchUp(Vector2 touch);
	}

	public interface Dragable
	{
		void OnDraggingStart(DragInfo dragInfo);

		void OnDragging(DragInfo dragInfo);

		void OnDraggingEnd(DragInfo dragInfo);
	}

	public delegate void OnNothingTouched(Vector2 pos);

	/// <summary>
	/// Set when a drag starts and cleared at every touch up, so the touch up that ends a drag is
	/// not reported as touching nothing.
	/// </summary>
	private bool _gestureWasDragging;

	/// <summary>
	/// Only the top entry is subscribed to drag events; lower entries stay unsubscribed until they
	/// are uncovered. Null entries are allowed and act as a focus that receives nothing.
	/// </summary>
	private Stack<Dragable> _dragableStack = new Stack<Dragable>();

	private Camera _camera;

	/// <summary>
	/// The Clickable that got OnTouchDown and still awaits its OnTouchUp, or null.
	/// </summary>
	private Clickable _currentClickedObject;

	public event OnNothingTouched onNothingTouched;

	public override void Initialize()
	{
	}

	/// <summary>
	/// Unsubscribes every stacked receiver before the stack is replaced, so no old handler stays
	/// attached to gesture events.
	/// </summary>
	public void Reset()
	{
		clearDraggingFocus();
		_dragableStack = new Stack<Dragable>();
		_gestureWasDragging = false;
	}

	public override void OnSceneLoaded()
	{
		// Until this finds a camera, every touch down clears the clicked object.
		_camera = NGUITools.FindCameraForLayer(0);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		IT_Gesture.onDraggingStartE += OnGestureDraggingStart;
		IT_Gesture.onTouchDownPosE += OnTouchDown;
		IT_Gesture.onTouchUpPosE += OnGestureTouchUp;
	}

	/// <summary>
	/// Removes the same three handlers that OnEnable adds.
	/// </summary>
	protected void OnDisable()
	{
		IT_Gesture.onDraggingStartE -= OnGestureDraggingStart;
		IT_Gesture.onTouchDownPosE -= OnTouchDown;
		IT_Gesture.onTouchUpPosE -= OnGestureTouchUp;
	}

	protected void OnTouchDown(Vector2 touch)
	{
		if (!(_camera != null))
		{
			_currentClickedObject = null;
			return;
		}
		RaycastHit hitInfo;
		// A touch that hits no collider clears the clicked object without calling OnTouchUp on it.
		if (!Physics.Raycast(_camera.ScreenPointToRay(new Vector3(touch.x, touch.y, 0f)), out hitInfo))
		{
			_currentClickedObject = null;
			return;
		}
		// If the hit collider has no Clickable, the previously clicked object is kept unchanged.
		Clickable clickable = hitInfo.collider.gameObject.GetComponent(typeof(Clickable)) as Clickable;
		if (clickable != null)
		{
			// On a second touch down before any touch up, the earlier object is released first, so
			// each OnTouchDown is paired with one OnTouchUp.
			if (_currentClickedObject != null)
			{
				_currentClickedObject.OnTouchUp(touch);
			}
			_currentClickedObject = clickable;
			clickable.OnTouchDown(touch);
		}
	}

	private void OnGestureTouchUp(Vector2 pos)
	{
		Clickable currentClickedObject = _currentClickedObject;
		if (currentClickedObject != null)
		{
			_currentClickedObject.OnTouchUp(pos);
			_currentClickedObject = null;
		}
		else if (!_gestureWasDragging && this.onNothingTouched != null)
		{
			this.onNothingTouched(pos);
		}
		// Reset at the end of every gesture, so the next one starts as not dragging.
		_gestureWasDragging = false;
	}

	private void OnGestureDraggingStart(DragInfo dragInfo)
	{
		_gestureWasDragging = true;
	}

	/// <summary>
	/// For example, with stack [A], taking focus for B unsubscribes A and subscribes B; releasing B
	/// later resubscribes A.
	/// </summary>
	public void takeDraggingFocus(Dragable draggable)
	{
		int count = _dragableStack.Count;
		if (count > 0)
		{
			Dragable dragable = _dragableStack.Peek();
			if (dragable != null)
			{
				IT_Gesture.onDraggingE -= dragable.OnDragging;
				IT_Gesture.onDraggingStartE -= dragable.OnDraggingStart;
				IT_Gesture.onDraggingEndE -= dragable.OnDraggingEnd;
			}
		}
		_dragableStack.Push(draggable);
		if (draggable != null)
		{
			IT_Gesture.onDraggingE += draggable.OnDragging;
			IT_Gesture.onDraggingStartE += draggable.OnDraggingStart;
			IT_Gesture.onDraggingEndE += draggable.OnDraggingEnd;
		}
	}

	public void clearDraggingFocus()
	{
		while (_dragableStack.Count > 0)
		{
			Dragable dragable = _dragableStack.Pop();
			if (dragable != null)
			{
				IT_Gesture.onDraggingE -= dragable.OnDragging;
				IT_Gesture.onDraggingStartE -= dragable.OnDraggingStart;
				IT_Gesture.onDraggingEndE -= dragable.OnDraggingEnd;
			}
		}
	}

	/// <summary>
	/// Does nothing unless the given receiver is on top, so releasing a receiver buried deeper
	/// leaves the stack as it is.
	/// </summary>
	public void releaseDraggingFocus(Dragable draggable)
	{
		int count = _dragableStack.Count;
		if (count <= 0)
		{
			return;
		}
		Dragable dragable = _dragableStack.Peek();
		if (dragable != draggable)
		{
			return;
		}
		_dragableStack.Pop();
		if (draggable != null)
		{
			IT_Gesture.onDraggingE -= draggable.OnDragging;
			IT_Gesture.onDraggingStartE -= draggable.OnDraggingStart;
			IT_Gesture.onDraggingEndE -= draggable.OnDraggingEnd;
		}
		// Hands the drag events back to the receiver that is now uncovered.
		if (_dragableStack.Count > 0)
		{
			Dragable dragable2 = _dragableStack.Peek();
			if (dragable2 != null)
			{
				IT_Gesture.onDraggingE += dragable2.OnDragging;
				IT_Gesture.onDraggingStartE += dragable2.OnDraggingStart;
				IT_Gesture.onDraggingEndE += dragable2.OnDraggingEnd;
			}
		}
	}
}
