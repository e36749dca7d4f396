/*
 * A bullet that, on impact, spawns an area buff through BuffManager at its position, then runs the
 * shared area hit and recycles itself. GetUpgradeData must run before any hit, because it loads
 * the buff, local and aggro data for the owner from BattleManager and builds the collision mask
 * that limits which entities the buff reaches.
 */
using UnityEngine;

public class BulletAoeBuffLocalData : BulletBuffLocalData {
    public float bulletAreaRadius;
}

public class BulletAoeBuff : BulletBase {
    protected BulletAoeBuffLocalData buffAoeLocalData = new BulletAoeBuffLocalData();
    protected BulletBuffSharedData buffAoeSharedData;
    protected EntityAggroableSharedData aggroSharedData;
    protected int collisionMask;

    public override void GetUpgradeData(EntityBase ownerEntity) {
        base.GetUpgradeData(ownerEntity);
        BattleManager.Instance.GetEntitySharedData<BulletBuffSharedData>(ownerEntity, out buffAoeSharedData);
        BattleManager.Instance.GetEntityLocalData<BulletAoeBuffLocalData>(ownerEntity, buffAoeLocalData);
        BattleManager.Instance.GetEntitySharedData<EntityAggroableSharedData>(ownerEntity, out aggroSharedData);
        // The mask depends on the owner's player id, so it is rebuilt whenever upgrade data is
        // fetched for a different owner.
        collisionMask = Utils.GetAggroableCollisionMask(ownerEntity.playerId, aggroSharedData);
    }

    protected override void DamageTarget() {
        ApplyBuff();
        // The same bulletAreaRadius sizes both the buff area and this hit, so the two areas always
        // match.
        OnHitTargetAoE(trans.position, buffAoeLocalData.bulletAreaRadius);
        RecycleBullet();
    }

    protected void ApplyBuff() {
        // Strength comes from the base bulletPower and duration from bulletLifeTime, both taken
        // from the owner's data.
        BuffManager.Instance.SpawnBuff(buffAoeSharedData.buffEffect, baseLocalData.bulletPower, buffAoeLocalData.bulletLifeTime, trans.position, buffAoeLocalData.bulletAreaRadius, collisionMask);
    }
}
