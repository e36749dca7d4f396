using System;
using UnityEngine;

[Serializable]
public class EntityTowerData : EntitySpawnableData
{
    public float buildTime = 1;
}

/// <summary>
/// The entity towers and entity traps base script. Allows towers to be destroyed, and get
/// the data they need
/// </summary>
[DisallowMultipleComponent, RequireComponent(typeof(EntityBase),typeof(EntityAggro),typeof(CircleCollision))]
public class EntityTower : MonoBehaviour
{
    #region Parameters (private)
    public GameObject towerBasePrefab;
    #endregion

    #region Properties (private)
    [HideInNormalInspector]
    public EntityBase myEntity;
    [HideInNormalInspector]
    public EntityType myType;

    TowerFoundation towerFoundation;
    EntityAggro myAggro;
    CircleCollision myCollision;
    EntityTowerData data;
    #endregion

    #region Methods (Unity)
    void Awake()
    {
        myEntity = GetComponent<EntityBase>();
        myAggro = GetComponent<EntityAggro>();
        myCollision = GetComponent<CircleCollision>();
    }

    void OnEnable()
    {
        myEntity.onDeathAction += OnDeath;
    }

    void OnDisable()
    {
        myEntity.onDeathAction -= OnDeath;
    }
    #endregion

    #region Methods (public)
    public void setFoundation(TowerFoundation foundation)
    {
        towerFoundation = foundation;
    }

    public void OnTeamSelected()
    {
        BattleManager.Instance.GetEntitySharedData<EntityTowerData>(myEntity, out data);

        myType = myEntity.type;
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandTowerCreated(myEntity.playerId, this));
    }

    public float GetBuildTime()
    {
        return data.buildTime;
    }

    /// <summary>
    /// Tower has been placed, and is starting construction process
    /// </summary>
    public void ConstructionStarted()
    {
        myAggro.enabled = false;
        myEntity.SetAggroTarget(null);
        myEntity.TransformUpdated();
        myEntity.PlayAnimation("ConstructionBegin", WrapMode.Loop);
    }

    /// <summary>
    /// Tower has been placed, has begun falling back to the ground and looks buildable
    /// </summary>
    public void ConstructionFinished()
    {
        myEntity.TransformUpdated();
        SingletonMonobehavior<RailManager>.Instance.AddNonRailCollision(myCollision);
    }

    /// <summary>
    /// Tower has begun falling and is now "solid"
    /// </summary>
    public void FallFinished()
    {
        float introTime = myEntity.PlayAnimation("ConstructionFinish", WrapMode.Loop);
        this.InvokeAsCoroutine(IntroFinished, introTime);
    }

    /// <summary>
    /// Tower has finished "animating" and can now attack
    /// </summary>
    public void IntroFinished()
    {
        myEntity.PlayAnimation("Idle", WrapMode.Loop);
        myAggro.enabled = true;
        myAggro.CanAggro = true;
    }
    #endregion

    #region Methods (Callbacks)
    void OnDeath()
    {
        SingletonMonobehavior<RailManager>.Instance.RemoveNonRailCollision(myCollision);

        TeamData td = SingletonMonobehavior<BattleManager>.Instance.GetPlayerEnemyTeamData(myEntity.playerId);
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandChangeTeamGold(myEntity.playerId, td.teamId, data.goldOnDeath));

        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandTowerDestroyed(myEntity.playerId, this));
        if (towerFoundation != null)
        {
            towerFoundation.OnTowerHasDied();
        }
    }
    #endregion
}
