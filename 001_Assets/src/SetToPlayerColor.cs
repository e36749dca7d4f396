using System;
using UnityEngine;

/// <summary>
/// Used to set the color of a sprite to the color assigned to the player 
/// by the dynamic resource system.
/// </summary>
public class SetToPlayerColor : MonoBehaviour
{
    /// <summary>
    /// Player id of the player who owns this object.
    /// </summary>
    [Range(-1,1)]
    public int playerId;

	// Use this for initialization
	void Start () 
	{
        UISprite sprite = GetComponent<UISprite>();

        // The color comes from BattleManager, so that instance must exist by Start. The inspector
        // limits playerId to -1 through 1.
        sprite.color = SingletonMonobehavior<BattleManager>.Instance.GetPlayerColor(playerId);
	}
}
