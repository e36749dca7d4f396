// Stand-in for NGUI's UICamera: the event system of the UI. Notify delivers an NGUI message (OnClick, OnPress, OnDrag,
// ...) to an object as the camera does, which is also how a host or a test clicks. A UICamera on a camera reads
// UnityEngine.Input each frame, finds the collider under the pointer through its camera and sends OnPress(true),
// OnDragStart once the pointer has moved a few pixels, then OnDrag(delta), OnDragEnd, OnPress(false) and, when released
// over the pressed object without dragging away, OnClick.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		internal Vector2 totalDelta;
		internal GameObject pressed;
		internal bool dragStarted;
	}

	const float ClickThreshold = 10f;
	const float DragThreshold = 4f;
	const int MouseId = -1;

	public static MouseOrTouch currentTouch;

	static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

	// Whether the pointer (the first touch, else the mouse) is over an object of the UI (one under a UIRoot).
	public static bool isOverUI
	{
		get
		{
			Vector2 pos = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
			GameObject hit = Raycast(pos);
			return hit != null && hit.GetComponentsInParent<UIRoot>(true).Length > 0;
		}
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy)
			return;
		MouseOrTouch previousTouch = currentTouch;
		if (currentTouch == null)
			currentTouch = new MouseOrTouch { pos = Input.mousePosition };
		try
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			currentTouch = previousTouch;
		}
	}

	// The object whose collider is under a screen point, through the enabled UI cameras from the front one back: the one
	// on top (the highest widget depth, as NGUI's raycast depth), then the nearest.
	static GameObject Raycast(Vector2 pos)
	{
		foreach (UICamera ui in Object.FindObjectsOfType<UICamera>().Where(c => c.enabled).OrderByDescending(c => c.Camera == null ? 0f : c.Camera.depth))
		{
			Camera cam = ui.Camera;
			if (cam == null || !cam.enabled)
				continue;
			RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(pos), cam.farClipPlane - cam.nearClipPlane, cam.cullingMask);
			if (hits.Length > 0)
				return hits.OrderByDescending(h => Depth(h.collider.gameObject)).ThenBy(h => h.distance).First().collider.gameObject;
		}
		return null;
	}

	// NGUI's raycast depth of an object: its widget's depth, else the lowest of its children's widgets (0 without any).
	static int Depth(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null)
			return w.depth;
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		return widgets.Length == 0 ? 0 : widgets.Min(x => x.depth);
	}

	Camera Camera { get { return GetComponent<Camera>(); } }

	void Update()
	{
		// One UICamera reads the input for all of them.
		if (Object.FindObjectsOfType<UICamera>().FirstOrDefault(c => c.enabled) != this)
			return;
		try
		{
			if (Input.touchCount > 0)
			{
				for (int i = 0; i < Input.touchCount; i++)
				{
					Touch t = Input.GetTouch(i);
					Process(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
				}
			}
			else if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
				Process(MouseId, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
		}
		finally
		{
			currentTouch = null;
		}
	}

	static void Process(int id, Vector2 pos, bool down, bool up)
	{
		MouseOrTouch touch;
		if (!touches.TryGetValue(id, out touch) || down)
			touches[id] = touch = new MouseOrTouch { pos = pos };
		Vector2 delta = pos - touch.pos;
		touch.pos = pos;
		currentTouch = touch;
		if (down)
		{
			touch.pressed = Raycast(pos);
			if (touch.pressed != null)
				Notify(touch.pressed, "OnPress", true);
		}
		else if (touch.pressed != null && delta != Vector2.zero)
		{
			touch.totalDelta += delta;
			if (!touch.dragStarted && touch.totalDelta.magnitude >= DragThreshold)
			{
				touch.dragStarted = true;
				delta = touch.totalDelta;
				Notify(touch.pressed, "OnDragStart", null);
			}
			if (touch.dragStarted)
				Notify(touch.pressed, "OnDrag", delta);
		}
		if (up)
		{
			GameObject pressed = touch.pressed;
			touches.Remove(id);
			if (pressed != null)
			{
				if (touch.dragStarted)
					Notify(pressed, "OnDragEnd", null);
				Notify(pressed, "OnPress", false);
				if (touch.totalDelta.magnitude < ClickThreshold && Raycast(pos) == pressed)
					Notify(pressed, "OnClick", null);
			}
		}
	}
}
