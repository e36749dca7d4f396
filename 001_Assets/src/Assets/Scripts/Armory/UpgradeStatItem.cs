/*
 * Holds the sprite and percent-change label of one upgrade row.
 */
using UnityEngine;

public class UpgradeStatItem : MonoBehaviour
{
	public UISprite UpgradeItemSprite;
	public UILabel UpgradePercentChange;
}
