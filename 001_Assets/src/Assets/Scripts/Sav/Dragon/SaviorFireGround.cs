/*
 * A burning ground zone that damages enemies inside a flat circle at a fixed interval. Awake
 * caches the child particle system and a shared overlap array. Setup must run after Awake, because
 * it scales that particle system and sets the radius, damage, interval and enemy mask. Update
 * counts the interval down and runs an area check on each tick, hitting every target found with
 * Magic damage. Kill waits for the particles to finish, then stops the sounds and destroys the
 * object.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class SaviorFireGround : MonoBehaviour {
	int mask;
	float damagePerSecond;
	float damageRatePerSecond;
	
	ParticleSystem particle;
	HitEntityData hitData;
	
	CircleCollision[] collisionArray;
	float damageRateCount = 0;
	
	/// <summary>
	/// Stays at 1 until Setup is called.
	/// </summary>
	float radius = 1f;
	
	void Awake() {
		particle = GetComponentInChildren<ParticleSystem>();
		collisionArray = BattleManager.GetOverlapCircleArray();
		
		// Values
		hitData = new HitEntityData {
			canMiss = false,
			chanceToHit = 1f,
			isCrit = false,
			damagingType = DamageType.Magic,
		};
	}
	
	public void OnDestroy() {
		// Stop all sounds
		MasterAudio.StopAllSoundsOfTransform(transform);
	}
	
	public void Setup(int playerTeamId, float radius, float damage, float damageRate) {
		// Values
		this.radius = radius;
		this.damagePerSecond = damage;
		this.damageRatePerSecond = damageRate;
		
		// Scale the particle to the radius
		particle.transform.localScale = new Vector3(radius, 1f, radius);
		
		// Allow it to damage
		damageRateCount = damageRate;
		
		// Initialize mask
		mask = Utils.GetPlayerEnemyMask(playerTeamId, true, false, false);
	}
	
	void Update() {		
		// With a damageRate of 0.5, Setup starts the count at 0.5, so the first hit lands after
		// about 0.5 s. After that, a hit lands every 0.5 s. Adding the rate instead of resetting
		// to it carries any overshoot into the next interval.
		if (damageRateCount <= 0f) {
			ScorchTheGround();
			damageRateCount += damageRatePerSecond;
		}
		
		damageRateCount-=Time.deltaTime;
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.red;
		GizmosEx.DrawFlatWireCircle(transform.position, radius);
	}
	
	protected void ScorchTheGround() {
		// Area of effect
		var noYBoundPosition = transform.position;
		// Setting y to zero tests the circle on the ground plane, whatever height the object is
		// at.
		noYBoundPosition.y = 0; // Create an imaginary flat plane to detect
		
		Utils.AoeOnEntities(noYBoundPosition, radius, mask, 
			collisionArray, AoeEffectCallback);
	}
	
	protected void AoeEffectCallback(EntityBase currTarget, Vector3 center, float radius, int targetLayer) {
		// The full damage value is applied on each tick.
		hitData.damage = damagePerSecond;
		currTarget.Hit(hitData);
	}
	
	public void Kill() {
		Utils.InvokeWhenParticleSystemsAreFinished(this, 
			() => {
				MasterAudio.StopAllSoundsOfTransform(transform);
				Destroy(gameObject);
		}, true);
	}
}
