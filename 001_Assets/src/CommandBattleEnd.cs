/*
 * Carries the winning team's id as a battle-end command.
 */
using UnityEngine;

public class CommandBattleEnd : UserCommand
{
    public int winningTeamId;

    public CommandBattleEnd(int winningTeam) : base(CommandId.BattleEnd)
    {
        winningTeamId = winningTeam;
    }
}
