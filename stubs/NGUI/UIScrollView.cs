// Stand-in for NGUI's dragging components UIScrollView, UIDragScrollView (which scroll view its object drags),
// UIDragObject and UICenterOnChild (with its onCenter callback): they keep what is set on them; nothing scrolls.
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
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
}
