/*
 * Turns a finished savior decision into a spawn command for the brain's player, aimed at the
 * enemy's farthest unit on the chosen rail. Ground saviors and rail saviors go out as different
 * command types, and a decision with no type, no effect or a negative rail id is dropped.
 */
using UnityEngine;

public class AiSpawnSaviorAction : AiActionBase<SpawnSaviorDecision>
{
	public AiSpawnSaviorAction()
		: base(new AiSpawnSaviorTypeDecision())
	{
	
	}
	
	protected override void ActOnDecision(SpawnSaviorDecision decision)
	{
		if(
			decision.effectType == SaviorEffectType.None
			|| decision.type == SaviorType.None
		)
		{
			return;
		}

		if(decision.railId < 0)
		{
			return;
		}

		// Dropped on the enemy's farthest unit on the rail, as a player drags it there.
		TeamSaviorInfo info = System.Array.Find(SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(brain.playerId).availableSaviors, s => s.saviorType == decision.type);
		EntityBase target = null;
		SingletonMonobehavior<RailManager>.Instance.GetRailFromId(decision.railId).FindFarthestUnitOnPath(SingletonMonobehavior<BattleManager>.Instance.GetPlayerEnemyTeamId(brain.playerId), ref target);
		// If no enemy unit is found on the rail, target stays null and the drop point falls back
		// to the world origin.
		Vector3 location = target != null ? target.transform.position : Vector3.zero;

		UserCommand com = info.deploymentType == SaviorDeploymentType.Ground ? new CommandSpawnGroundSavior(brain.playerId, info, location) : new CommandSpawnRailSavior(brain.playerId, info, decision.railId, location);
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(com);
	}
}
