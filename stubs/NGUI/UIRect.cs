// Stand-in for NGUI's UIRect: the base of widgets and panels, with an alpha, the UIRoot above it, and four anchors
// that tie its edges to another object's edges (relative point between the target's sides plus a pixel offset).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }

		internal AnchorPoint(float relative) { this.relative = relative; }

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	bool anchorsDone;

	public abstract float alpha { get; set; }

	// The corners in the rect's own space and in world space: bottom-left, top-left, top-right, bottom-right.
	public abstract Vector3[] localCorners { get; }

	internal Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < corners.Length; i++)
				corners[i] = transform.TransformPoint(corners[i]);
			return corners;
		}
	}

	public UIRoot root
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				var r = t.GetComponent<UIRoot>();
				if (r != null)
					return r;
			}
			return null;
		}
	}

	bool IsAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	public void SetAnchor(GameObject go)
	{
		Transform t = go == null ? null : go.transform;
		leftAnchor.target = t;
		rightAnchor.target = t;
		bottomAnchor.target = t;
		topAnchor.target = t;
		ResetAnchors();
		UpdateAnchors();
	}

	// Anchors are read again from their targets at the next update.
	public void ResetAnchors()
	{
		anchorsDone = false;
	}

	internal void UpdateAnchors()
	{
		if (IsAnchored)
			OnAnchor();
		anchorsDone = true;
	}

	// Where the anchors put this rect's edges, in its parent's space: left, right, bottom, top (NaN where unanchored).
	internal float[] AnchoredEdges()
	{
		Transform parent = transform.parent;
		return new[]
		{
			Edge(leftAnchor, parent, true), Edge(rightAnchor, parent, true), Edge(bottomAnchor, parent, false), Edge(topAnchor, parent, false)
		};
	}

	static float Edge(AnchorPoint anchor, Transform parent, bool horizontal)
	{
		if (anchor.target == null)
			return float.NaN;
		var rect = anchor.target.GetComponent<UIRect>();
		Vector3[] corners = rect != null ? rect.worldCorners : new[] { anchor.target.position, anchor.target.position, anchor.target.position, anchor.target.position };
		for (int i = 0; i < 4; i++)
			if (parent != null)
				corners[i] = parent.InverseTransformPoint(corners[i]);
		float low = horizontal ? corners[0].x : corners[0].y;
		float high = horizontal ? corners[2].x : corners[2].y;
		return low + (high - low) * anchor.relative + anchor.absolute;
	}

	internal virtual void OnAnchor() { }

	void OnEnable()
	{
		if (updateAnchors == AnchorUpdate.OnEnable)
			UpdateAnchors();
	}

	void Start()
	{
		UpdateAnchors();
	}

	// Protected, as in NGUI, for widgets of the game that call base.Update().
	protected void Update()
	{
		if (updateAnchors == AnchorUpdate.OnUpdate || !anchorsDone)
			UpdateAnchors();
	}
}
