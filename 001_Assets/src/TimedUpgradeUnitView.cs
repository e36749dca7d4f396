using UnityEngine;


/// <summary>
/// The View that shows a unit being upgraded
/// </summary>
public class TimedUpgradeUnitView : MonoBehaviour
{
    public UILabel Level;
    public UITexture unitPortrait;
}
