using UnityEngine;

public class BulletGeomancer : BulletBase {
	protected override void DamageTarget() {
		SingleDamage();
		RecycleBullet();
	}
	
	protected void SingleDamage() {
		if (HitTarget(target))
			OnHitTarget();
	}

	//overridden because Geomancer strike needs to spawn at ground level while the bullet spawns in the sky
	protected override void OnHitTarget() {
		// Without a strike effect set, a hit still damages but shows nothing.
		if (spawnOnStrike != null) {
			// X and Z follow the target and only the height is fixed, whatever altitude the bullet
			// reached.
			Vector3 spawn = new Vector3(targetPosition.x, -0.252f, targetPosition.z);
			var explosion = ObjectPool.Spawn(spawnOnStrike, spawn, Quaternion.Euler(new Vector3(-90, 0, 0)));
			checkToParentEffect(explosion);
		}
	}
}
