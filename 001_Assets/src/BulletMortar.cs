/*
 * Damages entities matched by targetMask within the upgraded radius of targetPosition, spawns the
 * strike effect there, then recycles the bullet.
 */
using UnityEngine;

public class BulletMortar : BulletAoe {
	protected override void DamageTarget() {
		AoEDamage();
		OnHitTarget(targetPosition);
		
		RecycleBullet();
	}

	protected override void AoEDamage() {
		CircleCollision[] overlapCircleArray = BattleManager.GetOverlapCircleArray();

		Utils.AoeOnEntities(targetPosition, aoeLocalData.bulletAreaRadius, targetMask, overlapCircleArray, OnAoEEntityDamage);
	}
}
