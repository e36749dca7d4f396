/*
 * Singleton that owns buff bookkeeping for a battle. Initialize must run before GetBuffHolder,
 * because it allocates one EntityBuffHolder per possible entity, each sized from the level's
 * battle data. Holders are handed out from the front of that array. The three SpawnBuff overloads
 * each take a pooled rail, area or single-target prefab, list the buff by type, assign its stats
 * and apply it. Each buff later calls RecycleBuff to leave its list and go back to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuffManager : InitializationSingleton<BuffManager> {

    #region Members

    public GameObject buffRailPrefab;
    public GameObject buffAreaPrefab;
    public GameObject buffSinglePrefab;

    private List<Buff>[] allCurrBuffs;
    private EntityBuffHolder[] buffHolders;
    int currActiveBuffHolders = 0;

    #endregion  // Members
    #region Unity Hooks

    protected override void Awake()
    {
        base.Awake();
        // One list per BuffType value, indexed by (int)type, so every type below Count has a list.
        allCurrBuffs = new List<Buff>[(int)BuffType.Count];
        for (int i = 0; i < allCurrBuffs.Length; i++)
        {
            allCurrBuffs[i] = new List<Buff>((int)BuffType.Count);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        allCurrBuffs = null;
        buffHolders = null;
    }

    #endregion  // Unity Hooks
    #region Public Implementation

    public override void Initialize()
    {
        InitializeBuffHolders();
    }

    private void InitializeBuffHolders()
    {
        int maxEntityUnits = BattleManager.Instance.MaxNumberOfEntities();
        buffHolders = new EntityBuffHolder[maxEntityUnits];
        GenericBattleData levelBattleData = BattleManager.Instance.GetBattleData();
        for (int i = 0; i < maxEntityUnits; ++i)
        {
            buffHolders[i] = new EntityBuffHolder()
            {
                currBuffs = new EntityBuffData[levelBattleData.maxBuffsOnAnEntity]
            };
        }
    }

    public EntityBuffHolder GetBuffHolder()
    {
        // Holders in [0, currActiveBuffHolders) are handed out; running past the array throws
        // instead of growing it.
        if (currActiveBuffHolders == buffHolders.Length)
        {
            throw new Exception(EC.Buff_BuffHolderBreach);
        }
        return buffHolders[currActiveBuffHolders++];
    }

    public void RecycleBuffHolder(EntityBuffHolder recycleHolder)
    {
        // The returned holder is swapped with the last handed-out one and the count shrinks, so
        // the next GetBuffHolder returns it. For example, with 5 active, recycling index 1 swaps
        // it into index 4 and the count becomes 4.
        int index = Array.FindIndex(buffHolders, x => x == recycleHolder);
        if (index == -1)
        {
            Debug.LogError(EC.Buff_CannotRemoveBuff);
            return;
        }

        currActiveBuffHolders--;
        Utils.Swap<EntityBuffHolder>(buffHolders, index, currActiveBuffHolders);
    }

    /// <summary>
    /// Rail variant: centerPercent and halfWidth pick the stretch of rail railId that
    /// BuffRail.ApplyBuffToRail searches.
    /// </summary>
    public void SpawnBuff(BuffType type, float buffPower, float time, int railId, float centerPercent, float halfWidth, int layerMask)
    {
        // spawn buff
        GameObject buffPrefab = ObjectPool.Spawn(buffRailPrefab);
        // A failed spawn or missing component aborts before the buff is listed or applied, so
        // nothing needs undoing.
        if (buffPrefab == null)
        {
            Debug.LogError("Failed to spawn the buff object.");
            return;  // nothing to spawn
        }

        // setup the buff stats 
        BuffRail buff;
        if ((buff = buffPrefab.GetComponent<BuffRail>()) == null)
        {
            Debug.LogError(EC.Buff_NoScriptFoundOnObject);
            return;  // nothing to spawn
        }

        // Add it to spawned buffs list
        allCurrBuffs[(int)type].Add(buff);
        
        // apply the buff on entities
        buff.AssignNewBuffStats(type, buffPower);
        buff.ApplyBuffToRail(time, railId, centerPercent, halfWidth, layerMask);
    }

    public void SpawnBuff(BuffType type, float buffPower, float time, Vector3 center, float radius, int layerMask)
    {
        // spawn buff
        GameObject buffPrefab = ObjectPool.Spawn(buffAreaPrefab);
        if (buffPrefab == null)
        {
            Debug.LogError("Failed to spawn the buff object.");
            return;  // nothing to spawn
        }

        // setup the buff stats 
        BuffArea buff;
        if ((buff = buffPrefab.GetComponent<BuffArea>()) == null)
        {
            Debug.LogError(EC.Buff_NoScriptFoundOnObject);
            return;  // nothing to spawn
        }

        // Add it to spawned buffs list
        allCurrBuffs[(int)type].Add(buff);

        // apply the buff on entities
        buff.AssignNewBuffStats(type, buffPower);
        buff.ApplyBuffToArea(time, center, radius, layerMask);
    }

    /// <summary>
    /// Single-target variant: there is no overlap query, and the buff affects only the target.
    /// </summary>
    public void SpawnBuff(BuffType type, float buffPower, float time, EntityBase target)
    {
        // spawn buff
        GameObject buffPrefab = ObjectPool.Spawn(buffSinglePrefab);
        if (buffPrefab == null)
        {
            Debug.LogError("Failed to spawn the buff object.");
            return;  // nothing to spawn
        }

        // setup the buff stats 
        BuffSingle buff;
        if ((buff = buffPrefab.GetComponent<BuffSingle>()) == null)
        {
            Debug.LogError(EC.Buff_NoScriptFoundOnObject);
            return;  // nothing to spawn
        }

        // Add it to spawned buffs list
        allCurrBuffs[(int)type].Add(buff);

        // apply the buff on entities
        buff.AssignNewBuffStats(type, buffPower);
        buff.ApplyBuffToEntity(time, target);
    }

    public void RecycleBuff(Buff buff)
    {
        // Removes the buff from its type's list first, then hands the GameObject back to the pool
        // for a later SpawnBuff to reuse.
        allCurrBuffs[(int)buff.buffData.buffType].RemoveUnordered(buff);
        ObjectPool.Recycle(buff.gameObject);
    }

    #endregion  // Public Implementation
}
