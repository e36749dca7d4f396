/*
 * Holds the labels, sprites and buy button of one card.
 */
using UnityEngine;

public class SpellBundleCard : MonoBehaviour
{
	public UILabel scrollCount;
	public UILabel cost;
	public UISprite scrollSprite;
	public UIButton buyButton;
	public UISprite saviorSprite;
}
