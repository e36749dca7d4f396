/*
 * Carries only a player id, asking to hide the resource clicker.
 */
using UnityEngine;

public class CommandHideResourceClicker : UserCommand
{
    public CommandHideResourceClicker(int playerId) : base(playerId, CommandId.HideResourceClicker) { }
}
