/*
 * Hits one target, shows the strike effect only on a landed hit, then recycles.
 */
using UnityEngine;

public class BulletSingle : BulletBase {
	protected override void DamageTarget() {
		SingleDamage();
		RecycleBullet();
	}
	
	protected void SingleDamage() {
		if (HitTarget(target))
			OnHitTarget();
	}
}
