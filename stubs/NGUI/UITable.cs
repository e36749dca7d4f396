// Stand-in for NGUI's UITable: on Reposition (and on Start) lays its active children out from the top left, each as
// large as the widgets under it, `columns` to a row (0: all in one row) with `padding` between them.
using System.Linq;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding;

	public void Reposition()
	{
		Transform[] children = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
		var bounds = children.Select(Measure).ToArray();
		int perRow = columns > 0 ? columns : Mathf.Max(children.Length, 1);
		int rows = (children.Length + perRow - 1) / perRow;
		var columnWidth = new float[perRow];
		var rowHeight = new float[rows];
		for (int i = 0; i < children.Length; i++)
		{
			columnWidth[i % perRow] = Mathf.Max(columnWidth[i % perRow], bounds[i].size.x);
			rowHeight[i / perRow] = Mathf.Max(rowHeight[i / perRow], bounds[i].size.y);
		}
		float y = 0f;
		for (int row = 0; row < rows; row++)
		{
			float x = 0f;
			for (int col = 0; col < perRow && row * perRow + col < children.Length; col++)
			{
				int i = row * perRow + col;
				Vector3 pos = children[i].localPosition;
				children[i].localPosition = new Vector3(x - bounds[i].min.x, y - bounds[i].max.y, pos.z);
				x += columnWidth[col] + padding.x;
			}
			y -= rowHeight[row] + padding.y;
		}
	}

	// The rectangle the widgets under a child cover, in the child's own space.
	static Bounds Measure(Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);
		Bounds b = new Bounds(child.InverseTransformPoint(widgets[0].worldCorners[0]), Vector3.zero);
		foreach (UIWidget w in widgets)
			foreach (Vector3 corner in w.worldCorners)
				b.Encapsulate(child.InverseTransformPoint(corner));
		return b;
	}

	void Start() { Reposition(); }
}
