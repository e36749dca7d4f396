// Stand-in for NGUI's UIWidget: a rectangle of the UI with a size, pivot, depth and colour (its alpha is the
// colour's alpha); anchors move and size it; nothing is drawn.
using System.Linq;
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight
	}

	[SerializeField]
	Color mColor = Color.white;
	[SerializeField]
	Pivot mPivot = Pivot.Center;
	[SerializeField]
	int mWidth = 100;
	[SerializeField]
	int mHeight = 100;
	[SerializeField]
	int mDepth;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, keepAspectRatio == AspectRatioSource.BasedOnWidth ? Mathf.RoundToInt(value / Ratio) : mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(keepAspectRatio == AspectRatioSource.BasedOnHeight ? Mathf.RoundToInt(value * Ratio) : mWidth, value); }
	}

	float Ratio { get { return mHeight == 0 ? 1f : (float)mWidth / mHeight; } }

	public void SetDimensions(int w, int h)
	{
		mWidth = Mathf.Max(w, 2);
		mHeight = Mathf.Max(h, 2);
	}

	// Where the pivot sits within the rectangle: 0 at the left or bottom, 1 at the right or top.
	internal Vector2 PivotOffset
	{
		get
		{
			int column = (int)mPivot % 3, row = (int)mPivot / 3;
			return new Vector2(column * 0.5f, 1f - row * 0.5f);
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector2 offset = PivotOffset;
			float x0 = -offset.x * mWidth, y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public Vector3 localCenter
	{
		get
		{
			Vector3[] c = localCorners;
			return Vector3.Lerp(c[0], c[2], 0.5f);
		}
	}

	public Vector3 worldCenter { get { return transform.TransformPoint(localCenter); } }

	// The rectangle in the widget's own space, as NGUIMath.CalculateRelativeWidgetBounds gives it for one widget.
	public Bounds CalculateBounds()
	{
		Vector3[] c = localCorners;
		var b = new Bounds(c[0], Vector3.zero);
		b.Encapsulate(c[2]);
		return b;
	}

	// The nearest panel at or above this widget.
	public UIPanel panel
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				var p = t.GetComponent<UIPanel>();
				if (p != null)
					return p;
			}
			return null;
		}
	}

	// The draw call this widget's panel would batch it into: one per depth, in depth order from the panel's start queue.
	public UIDrawCall drawCall
	{
		get
		{
			UIPanel p = panel;
			if (p == null)
				return null;
			int below = p.GetComponentsInChildren<UIWidget>().Where(w => w.panel == p).Select(w => w.mDepth).Distinct().Count(d => d < mDepth);
			return new UIDrawCall(UIPanel.StartingRenderQueue + below);
		}
	}

	internal override void OnAnchor()
	{
		float[] edges = AnchoredEdges();
		Vector3 pos = transform.localPosition;
		Vector2 offset = PivotOffset;
		int w = mWidth, h = mHeight;
		if (!float.IsNaN(edges[0]) && !float.IsNaN(edges[1]))
		{
			w = Mathf.RoundToInt(edges[1] - edges[0]);
			pos.x = edges[0] + offset.x * w;
		}
		else if (!float.IsNaN(edges[0]))
			pos.x = edges[0] + offset.x * w;
		else if (!float.IsNaN(edges[1]))
			pos.x = edges[1] - (1f - offset.x) * w;
		if (!float.IsNaN(edges[2]) && !float.IsNaN(edges[3]))
		{
			h = Mathf.RoundToInt(edges[3] - edges[2]);
			pos.y = edges[2] + offset.y * h;
		}
		else if (!float.IsNaN(edges[2]))
			pos.y = edges[2] + offset.y * h;
		else if (!float.IsNaN(edges[3]))
			pos.y = edges[3] - (1f - offset.y) * h;
		transform.localPosition = pos;
		SetDimensions(w, h);
	}
}

// Stand-in for NGUI's UIDrawCall: the render queue of one batch of a panel's widgets.
public class UIDrawCall
{
	internal UIDrawCall(int renderQueue) { this.renderQueue = renderQueue; }

	public int renderQueue { get; private set; }
}
