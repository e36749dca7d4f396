// Stand-in for NGUI's UISprite: a widget that keeps its atlas, the name of its sprite in it and how much of it is filled.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField]
	UIAtlas mAtlas;
	[SerializeField]
	string mSpriteName = "";
	[SerializeField]
	float mFillAmount = 1f;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

// Stand-in for NGUI's UIAtlas: the sprite sheet a sprite is cut from; no image is kept.
public class UIAtlas : MonoBehaviour
{
}
