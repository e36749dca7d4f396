/*
 * Damages the area around targetPosition, shows the strike effect, then recycles.
 */
using UnityEngine;

class BulletMeteor : BulletAoe {
	protected override void DamageTarget() {
		AoEDamage();
		OnHitTarget(targetPosition);
		
		RecycleBullet();
	}
}
