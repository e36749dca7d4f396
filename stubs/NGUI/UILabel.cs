// Stand-in for NGUI's UILabel: a widget that keeps its text and how it overflows; no font is measured or drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ResizeHeight
	}

	[SerializeField]
	string mText = "";
	[SerializeField]
	Overflow mOverflow = Overflow.ShrinkContent;

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
}
