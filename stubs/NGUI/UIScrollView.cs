// Stand-in for NGUI's dragging components UIScrollView, UIDragScrollView (which scroll view its object drags) and
// UICenterOnChild (with its onCenter callback), which keep what is set on them (nothing scrolls), and UIDragObject,
// which moves its target with the pointer that drags its object.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIDragObject : MonoBehaviour
{
	public Transform target;

	void OnDrag(Vector2 delta)
	{
		Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
		if (!enabled || target == null || cam == null || UICamera.currentTouch == null)
			return;
		Vector2 pos = UICamera.currentTouch.pos;
		target.position += Point(cam, pos) - Point(cam, pos - delta);
	}

	static Vector3 Point(Camera cam, Vector2 screen)
	{
		return cam.ViewportToWorldPoint(new Vector3(screen.x / Screen.width, screen.y / Screen.height, 0f));
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
}
