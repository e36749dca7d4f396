using UnityEngine;

// A tutorial popup with an explanation and an icon.
public class GuidePopupIconExplaination : GuidePopupExplaination
{
	public UISprite iconSprite;

	public void SetIconSprite(string iconName)
	{
		iconSprite.spriteName = iconName;
	}
}
