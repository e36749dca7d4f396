/*
 * Builds and drives one Spawner per entity prefab available to a player. Initialize asks
 * BattleManager for the player's prefabs and, for each one with an EntityMovement, creates a child
 * spawner object plus a SpawnUnitData whose spawnBehavior points back at SpawnEntity. SpawnUnit
 * checks battle state, cost and unit support, broadcasts the gold change, then triggers the
 * matching spawner, which calls SpawnEntity to queue the data at a rail spawn point. unitDataList
 * and spawners are filled together, so one index addresses both.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds info for unit spawn
/// </summary>
public class SpawnUnitData : QueuedEntityInfo
{
    /// <summary>
    /// CreateSpawner sets squadSize to 1 for every entry it builds.
    /// </summary>
    public int squadSize;
    public int spawnCost;
    public int spawnTickInc;
    public int maxOnBattlefield;

    /// <summary>
    /// Callback invoked by Spawner.SpawnUnit; CreateSpawner sets it to SpawnEntity.
    /// </summary>
    public SpawnBehavior spawnBehavior;
}


public class SpawnController : MonoBehaviour
{
    private int playerId;

    [HideInInspector]
    public Transform myTrans;

    List<SpawnUnitData> unitDataList = new List<SpawnUnitData>();
    List<Spawner> spawners = new List<Spawner>();

    EntityIntializeInfo cachedEntityInitInfo = new EntityIntializeInfo();

    public List<Spawner> Spawners { get { return spawners; } }

    void Awake()
    {
        myTrans = transform;
    }

    void OnDestroy()
    {
        // Prefab references are cleared on the data objects before the lists are dropped, because
        // each Spawner holds the same SpawnUnitData instance.
        for(int i = 0; i < unitDataList.Count; ++i)
        {
            SpawnUnitData data = unitDataList[i];
            data.prefab = null;
        }

        unitDataList = null;
        spawners = null;
    }

    public void Initialize(int newPlayerId)
    {
        // Cache
        this.playerId = newPlayerId;
        cachedEntityInitInfo.playerId = newPlayerId;

        // Build spawners for each type
        List<EntityPrefabData> dataList = BattleManager.Instance.GetPlayerEntityPrefabs(playerId);
        for(int i = 0; i < dataList.Count; ++i)
        {
            CreateSpawner(dataList[i]);
        }
    }

    public void SpawnUnit(EntityType type, int railId, int travelToRail = -1, bool useMoney = true)
    {
        int index;
        // With useMoney false the broadcast gold change is 0, but spawnTickInc is still applied.
        // Example: cost 50 with useMoney true broadcasts -50.
        if (CanSpawnType(type, out index, useMoney))
        {
            SpawnUnitData data = unitDataList[index];

            CommandChangePlayerGold cgold = new CommandChangePlayerGold(playerId, useMoney ? -data.spawnCost : 0, data.spawnTickInc);
            CommandController.Instance.BroadcastCommand(cgold);
        }
        else // Can't spawn
        {
            Debug.Log("[BM] Invalid spawn: " + type.ToString() + " -- playerId: " + playerId);
            return;
        }

        // We're good to spawn
        spawners[index].SpawnUnit(railId, travelToRail);
    }

    public bool CanSpawnType(EntityType type)
    {
        int ignore;
        return CanSpawnType(type, out ignore);
    }

    bool CanSpawnType(EntityType type, out int index, bool useMoney = true)
    {
        // Nothing can spawn while the battle is not running; index -1 marks no match.
        if (BattleManager.battleGoing == false)
        {
            index = -1;
            return false;
        }

        for (int i = 0; i < unitDataList.Count; ++i)
        {
            SpawnUnitData data = unitDataList[i];

            // Same type
            if (data.type == type)
            {
                // Check to see if we're allowed to spawn
                bool canSpawnGold = true;
                if(data.type == EntityType.HumanMusketeerTutorial ||
                    data.type == EntityType.HumanPikemanTutorial)
                {
                    // Tutorial unit types skip the gold check regardless of the caller's useMoney.
                    useMoney = false;
                }

                if (useMoney)
                {
                    canSpawnGold = BattleManager.Instance.CanPlayerAfford(playerId, data.spawnCost);
                }

                bool canSpawnUnitSupport = BattleManager.Instance.CanPlayerSupportUnit(playerId, data.squadSize, data.type, data.maxOnBattlefield);

                index = i;
                return canSpawnGold && canSpawnUnitSupport;
            }
        }

        index = -1;
        return false;
    }

    bool CreateSpawner(EntityPrefabData data)
    {
        // Prefabs without EntityMovement get neither a spawner nor a data entry, which keeps both
        // lists aligned.
        EntityMovement mover = data.prefab.GetComponent<EntityMovement>();
        if(mover != null)
        {
            string name = mover.name + "_Spawner";

            // Get shared data data which holds cost
            EntitySpawnableData shareData;
            BattleManager.Instance.GetEntitySharedData(data.type, out shareData);

            GameObject spawnerGo = new GameObject(name);

            Transform spawnerTransform = spawnerGo.transform;
            spawnerTransform.parent = this.myTrans;
            spawnerTransform.localPosition = Vector3.zero;

            // Assign spawner data
            Spawner spawnerBeh = spawnerGo.AddComponent<Spawner>();
            CircleCollision col = data.prefab.GetComponent<CircleCollision>();

            // Cost, gold tick increase and field maximum come from the type's shared spawnable
            // data; unitRadius comes from the prefab's CircleCollision.
            SpawnUnitData info = new SpawnUnitData
            {
                playerId = this.playerId,
                teamLayer = this.gameObject.layer,
                prefab = data.prefab,
                unitRadius = col.radius,
                squadSize = 1,
                spawnCost = shareData.cost, 
                spawnTickInc = shareData.goldTickIncrease,
                maxOnBattlefield = shareData.maxOutOnField,
                spawnBehavior = SpawnEntity,
                spawnParent = spawnerTransform,
                type = data.type, 
                damageType = data.damageType
            };

            // Store the data now
            unitDataList.Add(info);

            spawnerBeh.AssignData(info);

            // Store new spawner now
            spawners.Add(spawnerBeh);

            return true;
        }

        return false;
    }

    void SpawnEntity(SpawnUnitData data, int railId, int travelToRail)
    {
        if(BattleManager.battleGoing == false)
        {
            return;
        }

        // Asks for this player's spawn point on the rail; if there is none, no unit is queued.
        RailSpawnPoint rsp = RailManager.Instance.GetSpawnPoint(railId, playerId, 1);
        if(rsp == null)
        {
            return;
        }

        // travelToRail is written onto the per-type data object shared by every spawn of this
        // type, just before it is queued.
        data.travelToRail = travelToRail;
        rsp.QueueEntity(data);
    }
}
