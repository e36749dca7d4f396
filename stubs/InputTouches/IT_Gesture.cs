// Stand-in for Input.Touches' IT_Gesture and its event data (DragInfo, PinchInfo, Tap): a component that a scene holds
// and that each frame turns UnityEngine.Input (touches, else mouse button 0) into the gesture events the game listens
// to: touch down and up, dragging (start, each move, end; a flick when released while moving fast) and pinch.
using System;
using System.Collections.Generic;
using UnityEngine;

public class DragInfo
{
	public readonly Vector2 delta;
	public readonly bool isFlick;

	internal DragInfo(Vector2 delta, bool isFlick)
	{
		this.delta = delta;
		this.isFlick = isFlick;
	}
}

public class PinchInfo
{
	// How much the distance between the two touches grew since the last frame, in screen pixels (negative when it shrank).
	public readonly float magnitude;

	internal PinchInfo(float magnitude)
	{
		this.magnitude = magnitude;
	}
}

public class Tap
{
	public Vector2 pos;
}

public class IT_Gesture : MonoBehaviour
{
	const int Mouse = -1;
	const float DragDistance = 5f;   // pixels the pointer moves while held before it drags
	const float FlickSpeed = 1000f;  // pixels a second that the last move needs for a flick
	const float FlickWindow = 0.1f;  // seconds between that move and the release

	public static event Action<Vector2> onTouchDownPosE;
	public static event Action<Vector2> onTouchUpPosE;
	public static event Action<DragInfo> onDraggingStartE;
	public static event Action<DragInfo> onDraggingE;
	public static event Action<DragInfo> onDraggingEndE;
	public static event Action<PinchInfo> onPinchE;

	// The one pointer followed for dragging: a finger id, or Mouse.
	bool held, dragging;
	int pointer;
	Vector2 pressPos, lastPos, frameDelta;
	float lastSpeed, sinceMove;

	// The two fingers of a pinch and their distance last frame.
	int pinchA = -1, pinchB = -1;
	float pinchDistance;

	void Update()
	{
		if (Input.touchCount > 0)
			ReadTouches();
		else
			ReadMouse();
	}

	void ReadMouse()
	{
		Vector2 pos = Input.mousePosition;
		pinchA = pinchB = -1;
		if (held && pointer != Mouse)
			Release(false);
		if (Input.GetMouseButtonDown(0))
		{
			onTouchDownPosE?.Invoke(pos);
			Press(Mouse, pos);
		}
		else if (held && Input.GetMouseButton(0))
			Follow(pos);
		if (Input.GetMouseButtonUp(0))
		{
			if (held)
			{
				Follow(pos);
				Release(true);
			}
			onTouchUpPosE?.Invoke(pos);
		}
	}

	void ReadTouches()
	{
		var touches = new List<Touch>();
		for (int i = 0; i < Input.touchCount; i++)
			touches.Add(Input.GetTouch(i));
		List<Touch> down = touches.FindAll(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);

		foreach (Touch t in touches)
			if (t.phase == TouchPhase.Began)
				onTouchDownPosE?.Invoke(t.position);

		int followed = held ? touches.FindIndex(t => t.fingerId == pointer) : -1;
		if (held && followed < 0)
			Release(false);
		else if (held)
		{
			Touch t = touches[followed];
			Follow(t.position);
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				Release(true);
			else if (down.Count > 1)
				Release(false);
		}
		else if (down.Count == 1 && down[0].phase == TouchPhase.Began)
			Press(down[0].fingerId, down[0].position);

		if (down.Count >= 2)
		{
			float distance = Vector2.Distance(down[0].position, down[1].position);
			if (down[0].fingerId == pinchA && down[1].fingerId == pinchB && distance != pinchDistance)
				onPinchE?.Invoke(new PinchInfo(distance - pinchDistance));
			pinchA = down[0].fingerId;
			pinchB = down[1].fingerId;
			pinchDistance = distance;
		}
		else
			pinchA = pinchB = -1;

		foreach (Touch t in touches)
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				onTouchUpPosE?.Invoke(t.position);
	}

	void Press(int id, Vector2 pos)
	{
		held = true;
		dragging = false;
		pointer = id;
		pressPos = lastPos = pos;
		lastSpeed = sinceMove = 0f;
	}

	void Follow(Vector2 pos)
	{
		frameDelta = pos - lastPos;
		lastPos = pos;
		if (frameDelta != Vector2.zero)
		{
			lastSpeed = frameDelta.magnitude / Time.unscaledDeltaTime;
			sinceMove = 0f;
		}
		else
			sinceMove += Time.unscaledDeltaTime;
		if (!dragging)
		{
			if (Vector2.Distance(pos, pressPos) < DragDistance)
				return;
			dragging = true;
			frameDelta = pos - pressPos;
			onDraggingStartE?.Invoke(new DragInfo(frameDelta, false));
		}
		if (frameDelta != Vector2.zero)
			onDraggingE?.Invoke(new DragInfo(frameDelta, false));
	}

	// The followed pointer lets go; lifted says it was lifted (so the drag may end in a flick) rather than given up.
	void Release(bool lifted)
	{
		held = false;
		if (!dragging)
			return;
		dragging = false;
		bool flick = lifted && lastSpeed >= FlickSpeed && sinceMove <= FlickWindow;
		onDraggingEndE?.Invoke(new DragInfo(frameDelta, flick));
	}
}
