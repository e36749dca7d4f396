using UnityEngine;

public class TutorialStateChangeBattleGold : TutorialState
{
	//set up data for the teams
	public int team1GoldPerTickInc, team1GoldInBankInc, team2GoldPerTickInc, team2GoldInBankInc;

	override public void OnEnterState()
	{
		base.OnEnterState();

		//force update with brand new gold

		//broadcast command for change in gold, -1 spawn point because we are force initializig them at start
		CommandChangeTeamGold broadcastCmd = new CommandChangeTeamGold(-1, 0, team1GoldInBankInc, team1GoldPerTickInc);
		CommandController.Instance.BroadcastCommand(broadcastCmd);

		//broadcast command for change in gold, -1 spawn point because we are force initializig them at start
		broadcastCmd = new CommandChangeTeamGold(-1, 1, team2GoldInBankInc, team2GoldPerTickInc);
		CommandController.Instance.BroadcastCommand(broadcastCmd);
		MoveToNextState();
	}
}
