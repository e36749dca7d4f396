/*
 * Sends a unit spawn command for the brain's player on the chosen rail. It stops instead if the
 * type is the NumTypes sentinel, the rail id is -1, or the player has no prefab data for that
 * type.
 */
using UnityEngine;

public struct SpawnUnitDecision
{
	public EntityType type;
	public int railId;

	public override string ToString()
	{
		return "Spawn unit of type: " + type + " at rail " + railId;
	}
}

public class AiSpawnUnitAction : AiActionBase<SpawnUnitDecision>
{
	public AiSpawnUnitAction()
		: base(new AiSpawnUnitTypeDecision())
	{
	
	}
	
	protected override void ActOnDecision(SpawnUnitDecision decision)
	{
		// The decision's EntityType is read as a UnitType only to compare it with
		// UnitType.NumTypes.
		UnitType type = (UnitType) decision.type;
		if(type == UnitType.NumTypes)
		{
			return;
		}
		
		if(decision.railId == -1)
		{
			return;
		}
		
		EntityPrefabData dataForUnit = SingletonMonobehavior<BattleManager>.Instance.GetPlayerEntityPrefabData(brain.playerId, decision.type);
		
		if (dataForUnit == null)
		{
			return;
		}
		
		CommandSpawnUnit com = new CommandSpawnUnit(brain.playerId, decision.type, decision.railId, -1, true);
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(com);		
	}
}
