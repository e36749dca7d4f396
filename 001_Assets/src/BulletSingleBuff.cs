/*
 * Instead of dealing damage, the bullet asks BuffManager to spawn the shared buff type on its
 * target with the bullet's power and upgraded lifetime. It then shows the strike effect and
 * recycles, whatever the buff call does.
 */
using UnityEngine;

[System.Serializable]
public class BulletBuffSharedData {
	public BuffType buffEffect;
}

[System.Serializable]
public class BulletBuffLocalData {
	public float bulletLifeTime;
}

public class BulletSingleBuff : BulletBase {
	protected BulletBuffSharedData buffSharedData;
	protected BulletBuffLocalData buffLocalData = new BulletBuffLocalData();

	public override void GetUpgradeData(EntityBase entity) {
		base.GetUpgradeData(entity);
		// buffSharedData is filled through out here, so ApplyBuff relies on GetUpgradeData having
		// run first.
		SingletonMonobehavior<BattleManager>.Instance.GetEntitySharedData<BulletBuffSharedData>(entity, out buffSharedData);
		SingletonMonobehavior<BattleManager>.Instance.GetEntityLocalData<BulletBuffLocalData>(entity, buffLocalData);
	}

	protected override void DamageTarget() {
		ApplyBuff();
		OnHitTarget();
		
		RecycleBullet();
	}

	//apply temporary buff on target
	protected void ApplyBuff() {
		SingletonMonobehavior<BuffManager>.Instance.SpawnBuff(buffSharedData.buffEffect, baseLocalData.bulletPower, buffLocalData.bulletLifeTime, target);
	}
}
