// Stand-in for UnityEngine.Camera, Screen and Input: a perspective or orthographic projection onto a screen of a
// set size; a host or a test presses keys, moves and presses the mouse and puts fingers on the screen through EngineHost.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}

		public float fieldOfView { get; set; } = 60f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		public bool orthographic { get; set; }

		public float orthographicSize { get; set; } = 5f;

		public int cullingMask { get; set; } = -1;

		public float depth { get; set; }

		/// <summary>
		/// Unity lets a script set aspect. Here it cannot be set and is always the screen's width
		/// divided by its height.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// Unity's pixelWidth and pixelHeight follow the camera's viewport rect. Here every camera
		/// covers the whole screen.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }

		public int pixelHeight { get { return Screen.height; } }

		internal Matrix4x4 Projection
		{
			get
			{
				float n = nearClipPlane, f = farClipPlane;
				var m = new Matrix4x4();
				if (orthographic)
				{
					m.m00 = 1f / (orthographicSize * aspect);
					m.m11 = 1f / orthographicSize;
					m.m22 = -2f / (f - n);
					m.m23 = -(f + n) / (f - n);
					m.m33 = 1f;
				}
				else
				{
					float t = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
					m.m00 = t / aspect;
					m.m11 = t;
					m.m22 = -(f + n) / (f - n);
					m.m23 = -2f * f * n / (f - n);
					m.m32 = -1f;
				}
				return m;
			}
		}

		// Unity's camera looks down its local +z, unscaled; view space looks down -z.
		internal Matrix4x4 View
		{
			get
			{
				Matrix4x4 flip = Matrix4x4.identity;
				flip.m22 = -1f;
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = View.MultiplyPoint3x4(position);
			Vector3 clip = Projection.MultiplyPoint(view);
			return new Vector3((clip.x + 1f) / 2f, (clip.y + 1f) / 2f, -view.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverse = (Projection * View).inverse;
			Vector3 near = inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, -1f));
			Vector3 far = inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, 1f));
			Vector3 dir = (far - near).normalized;
			float along = orthographic ? position.z - nearClipPlane : position.z / Vector3.Dot(dir, transform.forward);
			return (orthographic ? near : transform.position) + dir * along;
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0f));
		}
	}

	public static class GeometryUtility
	{
		// The six planes of a camera's frustum, facing inwards: left, right, bottom, top, near, far.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 m = camera.Projection * camera.View;
			var planes = new Plane[6];
			for (int i = 0; i < 6; i++)
			{
				int row = i / 2;
				float sign = i % 2 == 0 ? 1f : -1f;
				var n = new Vector3(m[3, 0] + sign * m[row, 0], m[3, 1] + sign * m[row, 1], m[3, 2] + sign * m[row, 2]);
				float d = m[3, 3] + sign * m[row, 3];
				float len = n.magnitude;
				planes[i] = new Plane(n / len, d / len);
			}
			return planes;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }

		public int height { get; set; }

		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		public static int width { get { return EngineHost.ScreenWidth; } }

		public static int height { get { return EngineHost.ScreenHeight; } }

		/// <summary>
		/// The refresh rate is fixed at 60 here. Unity reports the display's own rate.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

		/// <summary>
		/// The value is only stored here and has no effect. In Unity, setting it to NeverSleep
		/// keeps a mobile device's screen from dimming.
		/// </summary>
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 deltaPosition { get; set; }

		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly bool[] buttonsHeld = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
		internal static List<Touch> touchList = new List<Touch>();

		public static Vector3 mousePosition { get; private set; }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static bool GetMouseButton(int button) { return buttonsHeld[button]; }

		public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }

		public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }

		public static int touchCount { get { return touchList.Count; } }

		public static Touch GetTouch(int index) { return touchList[index]; }

		// The mouse at a screen point with its left button held or not: a change of the button is seen this frame as down or up.
		internal static void SetMouse(Vector2 position, bool held)
		{
			mousePosition = position;
			if (held != buttonsHeld[0])
				(held ? buttonsDown : buttonsUp)[0] = true;
			buttonsHeld[0] = held;
		}

		// A finger at a screen point in a phase (Began, Moved, Stationary, Ended or Canceled) for this frame.
		internal static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			int i = touchList.FindIndex(t => t.fingerId == fingerId);
			Vector2 last = i < 0 ? position : touchList[i].position;
			var touch = new Touch { fingerId = fingerId, position = position, deltaPosition = position - last, phase = phase };
			if (i < 0)
				touchList.Add(touch);
			else
				touchList[i] = touch;
		}

		internal static void Reset()
		{
			mousePosition = Vector3.zero;
			Array.Clear(buttonsHeld, 0, 3);
			touchList.Clear();
			EndFrame();
		}

		internal static void EndFrame()
		{
			keysDown.Clear();
			Array.Clear(buttonsDown, 0, 3);
			Array.Clear(buttonsUp, 0, 3);
			touchList = touchList.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToList();
		}
	}
}
