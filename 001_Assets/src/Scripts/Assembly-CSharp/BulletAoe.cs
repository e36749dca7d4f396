/*
 * Bullet that, on impact, damages every entity caught by a per-owner collision mask within a
 * radius of the target position, then recycles itself. GetUpgradeData must run first, because it
 * supplies the shared falloff flag, the local radius and the mask that DamageTarget and its
 * helpers read. The falloff flag decides whether each entity in the area takes full damage or
 * damage scaled down by horizontal distance.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BulletAoeSharedData : EntityAggroableSharedData {
    public bool bulletAreaFalloff = false;
}

[System.Serializable]
public class BulletAoeLocalData {
    public float bulletAreaRadius = 1f;
}

// damages in an aoe
public class BulletAoe : BulletBase {
    protected BulletAoeSharedData aoeSharedData;
    protected BulletAoeLocalData aoeLocalData = new BulletAoeLocalData();
    protected int targetMask;
    protected float damageRadius;

    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, damageRadius);
    }

    /// <summary>
    /// Shared data comes back through out and replaces the field, while local data is copied into
    /// the existing instance. The mask is built from the owner's player id and that shared data.
    /// </summary>
    public override void GetUpgradeData(EntityBase ownerEntity) {
        base.GetUpgradeData(ownerEntity);
        BattleManager.Instance.GetEntitySharedData<BulletAoeSharedData>(ownerEntity, out aoeSharedData);
        BattleManager.Instance.GetEntityLocalData<BulletAoeLocalData>(ownerEntity, aoeLocalData);
        targetMask = Utils.GetAggroableCollisionMask(ownerEntity.playerId, aoeSharedData);
    }

    protected override void DamageTarget() {
        if (aoeSharedData.bulletAreaFalloff) {
            AoEDamageFalloff();
        } else {
            AoEDamage();
        }
        RecycleBullet();
    }

    protected virtual void AoEDamage() {
        CircleCollision[] colliders = BattleManager.GetOverlapCircleArray();
        // The hit effect is placed at the target's impact spawn point, but the damage area is
        // centred on targetPosition, and AoeOnEntities calls the given callback for each entity
        // found.
        OnHitTargetAoE(target.impactSpawnPosition.position, aoeLocalData.bulletAreaRadius);
        Utils.AoeOnEntities(targetPosition, aoeLocalData.bulletAreaRadius, targetMask, colliders, OnAoEEntityDamage);
    }

    protected void AoEDamageFalloff() {
        CircleCollision[] colliders = BattleManager.GetOverlapCircleArray();
        OnHitTargetAoE(target.impactSpawnPosition.position, aoeLocalData.bulletAreaRadius);
        Utils.AoeOnEntities(targetPosition, aoeLocalData.bulletAreaRadius, targetMask, colliders, OnAoEEntityDamageFalloff);
    }

    protected void OnAoEEntityDamageFalloff(EntityBase currTarget, Vector3 origin, float radius, int targetLayer) {
        Vector3 a = currTarget.transform.position;
        a.y = 0f;
        origin.y = 0f;
        // Height is zeroed on both points, so only ground distance counts. With radius 2 and a
        // target 0.5 away, the scale is 1 - 0.25 = 0.75, and at the edge it reaches 0.
        float dmgScale = 1f - (Vector3.Distance(a, origin) / radius);
        HitTarget(currTarget, dmgScale);
    }

    protected void OnAoEEntityDamage(EntityBase currTarget, Vector3 origin, float radius, int targetLayer) {
        HitTarget(currTarget, 1f);
    }
}
