// Stand-in for NGUI's NGUITools: adding a prefab's copy as a child on the parent's layer, destroying objects (taken
// out of their parent at once, so grids and tables no longer see them) and finding the camera that draws a layer (the main camera first).
using System.Linq;
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void Destroy(Object obj)
	{
		var go = obj as GameObject;
		if (go != null)
			go.transform.SetParent(null, false);
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
			Object.DestroyImmediate(obj);
	}

	public static void DestroyChildren(Transform t)
	{
		while (t.childCount > 0)
			Destroy(t.GetChild(0).gameObject);
	}

	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & mask) != 0)
			return main;
		return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && (c.cullingMask & mask) != 0);
	}
}
