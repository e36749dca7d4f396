// Stand-in for NGUI's UIPanel: the rect that holds widgets, with an alpha and, once a clip region is set, that region;
// an unclipped panel covers the screen (UnityEngine.Screen, in the UIRoot's virtual pixels).
using UnityEngine;

public class UIPanel : UIRect
{
	internal const int StartingRenderQueue = 3000;

	[SerializeField]
	float mAlpha = 1f;
	// Centre x, centre y, width, height of the clip region in the panel's space; zero size when unclipped.
	[SerializeField]
	Vector4 mClipRange;
	[SerializeField]
	Texture2D mClipTexture;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public Texture2D clipTexture { get { return mClipTexture; } set { mClipTexture = value; } }

	// The panel's clip region: its centre at (x, y) and its size.
	public void SetRect(float x, float y, float width, float height)
	{
		mClipRange = new Vector4(x, y, Mathf.Max(width, 2f), Mathf.Max(height, 2f));
	}

	public override Vector3[] localCorners
	{
		get
		{
			if (mClipRange.z > 0f && mClipRange.w > 0f)
			{
				float x0 = mClipRange.x - mClipRange.z / 2f, y0 = mClipRange.y - mClipRange.w / 2f;
				float x1 = x0 + mClipRange.z, y1 = y0 + mClipRange.w;
				return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
			}
			UIRoot r = root;
			float h = r != null ? r.activeHeight : Screen.height;
			float w = h * Screen.width / Screen.height;
			var corners = new[] { new Vector3(-w / 2f, -h / 2f, 0f), new Vector3(-w / 2f, h / 2f, 0f), new Vector3(w / 2f, h / 2f, 0f), new Vector3(w / 2f, -h / 2f, 0f) };
			// The screen is centred on the root; seen from a panel below it, it is where the root puts it.
			if (r != null && r.transform != transform)
				for (int i = 0; i < 4; i++)
					corners[i] = transform.InverseTransformPoint(r.transform.TransformPoint(corners[i]));
			return corners;
		}
	}
}
