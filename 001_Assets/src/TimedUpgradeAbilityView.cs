/*
 * Holds a level label and ability sprite for display.
 */
using UnityEngine;

public class TimedUpgradeAbilityView : MonoBehaviour 
{
    public UILabel Level;
    public UISprite abilitySprite;
}
