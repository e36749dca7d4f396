using UnityEngine;

// A unit the AI may spawn (AiSpawnUnitTypeDecision).
public class UnitSpawnInfo
{
	public EntityType type;
	public DamageType damageType;

	// The unit's spawn data (cost, ...) for its type.
	public EntitySpawnableData data
	{
		get
		{
			EntitySpawnableData spawnableData;
			SingletonMonobehavior<BattleManager>.Instance.GetEntitySharedData<EntitySpawnableData>(type, out spawnableData);
			return spawnableData;
		}
	}
}
