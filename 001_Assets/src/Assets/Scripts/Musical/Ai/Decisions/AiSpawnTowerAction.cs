/*
 * Holds the chosen tower foundation and type, and sends a tower spawn command for the brain's
 * player unless the decision says to skip.
 */
using UnityEngine;

public struct SpawnTowerDecision
{
	public int foundationId;
	public EntityType towerType;

	public override string ToString()
	{
		if(towerType == default(EntityType))
		{
		return "NoTowerSpawned: TowerFoundationId is " + foundationId;
		}
		else
		{
			return "Spawn a tower of type " + towerType + " at index " + foundationId;
		}
	}
}

public class AiSpawnTowerAction : AiActionBase<SpawnTowerDecision>
{
	public AiSpawnTowerAction()
		: base(new AiSpawnTowerTypeDecision())
	{
	
	}
	
	protected override void ActOnDecision(SpawnTowerDecision decision)
	{
		// A foundation id of -1 or a tower type of NumTypes both mean no tower is built this
		// round.
		if(
			decision.foundationId == -1
			|| decision.towerType == EntityType.NumTypes
		)
		{
			return;
		}
		
		UserCommand com = new CommandSpawnTower(brain.playerId, decision.foundationId, decision.towerType);
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(com);
	}
}
