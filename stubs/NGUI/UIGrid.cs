// Stand-in for NGUI's UIGrid: places its children in rows (Horizontal) of cellWidth by
// cellHeight, maxPerLine to a line, in the order its sorting gives, when Reposition is called, on Start, or on the
// next update after repositionNow is set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;

	public Comparison<Transform> onCustomSort;

	// The children the grid places, in the order it places them.
	public List<Transform> GetChildList()
	{
		IEnumerable<Transform> children = transform.Cast<Transform>().Where(t => !hideInactive || t.gameObject.activeSelf);
		Comparison<Transform> order = null;
		if (sorting == Sorting.Alphabetic)
			order = (a, b) => string.CompareOrdinal(a.name, b.name);
		else if (sorting == Sorting.Horizontal)
			order = (a, b) => a.localPosition.x.CompareTo(b.localPosition.x);
		else if (sorting == Sorting.Vertical)
			order = (a, b) => b.localPosition.y.CompareTo(a.localPosition.y);
		else if (onCustomSort != null)
			order = onCustomSort;
		if (order != null)
			children = children.OrderBy(t => t, Comparer<Transform>.Create(order));
		return children.ToList();
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			float z = list[i].localPosition.z;
			list[i].localPosition = new Vector3(cellWidth * along, -cellHeight * line, z);
		}
	}

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow)
			Reposition();
	}
}
