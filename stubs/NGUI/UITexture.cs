// Stand-in for NGUI's UITexture: a widget that keeps the texture it shows.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField]
	Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}
