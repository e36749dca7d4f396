/*
 * Turns a single-target hit into damage over time: on arrival it deals a tick every
 * bulletEffectRate seconds and stops after bulletLifetime, recycling the bullet.
 */
using UnityEngine;

[System.Serializable]
public class BulletDotLocalData {
	public float bulletEffectRate = 0.25f;
	public float bulletLifetime = 0.5f;
}

public class BulletSingleDot : BulletSingle {
	protected BulletDotLocalData dotLocalData = new BulletDotLocalData();
	
	public override void GetUpgradeData(EntityBase entity) {
		base.GetUpgradeData(entity);
		SingletonMonobehavior<BattleManager>.Instance.GetEntityLocalData<BulletDotLocalData>(entity, dotLocalData);
	}

	protected override void DamageTarget() {
		// With the defaults of 0.25 and 0.5, ticks fall near 0.25s and 0.5s, which is when the
		// stop is also due.
		this.InvokeRepeatingAsCoroutine(DealDamageTick, dotLocalData.bulletEffectRate, dotLocalData.bulletEffectRate);
		this.InvokeAsCoroutine(StopDealingDamage, dotLocalData.bulletLifetime);
	}
	
	protected void DealDamageTick() {
		if (BulletShouldDieEarly())	//destroy bullet in middle if target or owner dies
			StopDealingDamage();
		SingleDamage();
			
		OnHitTarget();
	}
	
	protected void StopDealingDamage() {
		StopAllCoroutines();
		
		RecycleBullet();
	}
}
