/*
 * Defines the upgrade categories a store offers and a tooltip for each; Start and Update do
 * nothing.
 */
using UnityEngine;


public class StoreData : MonoBehaviour
{
    /// <summary>
    /// eCount counts the six real categories and is not one itself.
    /// </summary>
    public enum eStoreCardComponentType
    {
        eAttack,
        eAttackSpeed,
        eHealth,
        eMovementSpeed,
        eArmor,
        eIncome,
        eCount
    }

    /// <summary>
    /// Entries match the enum members before eCount by position: six strings for six categories.
    /// </summary>
    public static string[] toolTipText = 
    {
        "Increase the damage of all your units",
        "Increase how fast your units attack",
        "Increase the defense of all your units",
        "Increase how far your units can travel before attacking",
        "Increase the max armor of all your units",
        "Increase your income",     
    };

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
		
	}
}
