/*
 * Each frame, the castle finds entities inside a small XZ circle around itself, hits itself with
 * each one's castle damage when the rules allow, and removes every such entity from play. When the
 * castle dies, it broadcasts a player-defeated command for its player. OnTeamSelected must run
 * before Update, because it builds the collision mask and the reusable hit data that the squat
 * check writes into.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

public class DamageInfo
{
    public float castleDamage;
    public DamageType damageType;
}

[RequireComponent(typeof(EntityBase))]
[DisallowMultipleComponent]
public class EntityCastle : MonoBehaviour
{
    public float castleRadius = 0.25f;

    private EntityBase myEntity;
    private int entityMask;
    public Action healthAbilityAction;

    /// <summary>
    /// One instance is reused for every overlapping entity, and each GetEntityLocalData call
    /// overwrites it.
    /// </summary>
    private readonly DamageInfo data = new DamageInfo();
    private HitEntityData hitEntityData;

    private void Awake()
    {
        myEntity = GetComponent<EntityBase>();
    }

    private void OnEnable()
    {
        myEntity.onDeathAction += OnDeath;
    }

    private void OnDrawGizmos()
    {
        Utils.GizmosDrawCircleXz(transform.position, castleRadius);
    }

    public void OnTeamSelected()
    {
        entityMask = Utils.GetPlayerEnemyMask(myEntity.playerId, true);
        hitEntityData = new HitEntityData
        {
            canMiss = false,
            chanceToHit = 1.0f,
            isCrit = false
        };
    }

    private void Update()
    {
        UpdateCastleSquat();
    }

    private void UpdateCastleSquat()
    {
        CircleCollision[] results = BattleManager.GetOverlapCircleArray();

        Vector3 pos = myEntity.transform.position;

        // The results array is shared from BattleManager, so only its first count entries belong
        // to this query.
        int count = CollisionManager.OverlapCircle(pos, castleRadius, results, entityMask);

        // With saboteur mode on, the castle whose playerId is not 0 is damaged only by
        // HumanSaboteur entities; player 0's castle is damaged by every overlapping entity.
        bool isFirstPlayer = myEntity.playerId == 0;
        bool saboteurEnabled = false;
        if (SingletonMonobehavior<BattleManager>.Exists)
        {
            saboteurEnabled = SingletonMonobehavior<BattleManager>.Instance.IsSaboteurEnabled;
        }

        for (int i = 0; i < count; i++)
        {
            EntityBase eBase = results[i].myEntity;

            if (eBase == null)
            {
                continue;
            }

            SingletonMonobehavior<BattleManager>.Instance.GetEntityLocalData(eBase, data);

            hitEntityData.damage = data.castleDamage;
            hitEntityData.damagingType = data.damageType;

            // Runs once per overlapping entity, before the damage decision, even when that entity
            // does not damage the castle.
            if (healthAbilityAction != null)
            {
                healthAbilityAction.Invoke();
            }

            bool damagesCastle = true;
            if (!isFirstPlayer && saboteurEnabled)
            {
                damagesCastle = eBase.type == EntityType.HumanSaboteur;
            }

            if (damagesCastle)
            {
                //play sound
                MasterAudio.PlaySound(FabricEventLibrary.audio_SFX_GU_onCastleSquat);

                myEntity.Hit(hitEntityData);
            }

            //no coins
            eBase.Despawn(false);

            ObjectPool.Recycle(eBase.gameObject);
        }
    }

    private void OnDeath()
    {
        //broadcast to everyone else this player is done
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(myEntity.playerId, 
            CommandId.PlayerDefeated));
    }
}
