using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base for pooled projectiles. Fired picks a flight path from travelType, and each subclass
/// decides in DamageTarget what the hit does.
/// </summary>
abstract public class BulletBase : MonoBehaviour {
	public GameObject spawnOnStrike;		//this is what will get spawned when bullet hits target
	public GameObject spawnOnFire;			//this is what will get spawned when bullet is created
	public bool spawnParentEffect = false;	//should SpawnOnStrike get parented to target
	public bool hideRendererOnStrike;		//bullet renderer should disappear on hit
	public bool destroyIfTargetDies;		//bullet should be recycled if unit dies (default true in player bullets), mostly for slow projectiles (mortar, magic, grenades)
	public bool destroyIfOwnerDies = false;
	public float additionalBulletPower;
	public float bulletDelay;				//wait some time before dealing damage after arrival
	public BulletTravelTypes travelType;
	[Range(0, 5f)] public float delayOnRecycle;

	protected EntityBase target;
	protected Vector3 targetPosition;
	protected Transform trans;
	protected EntityBase owner = null;
	protected TeamData teamData = null;
	protected DamageType damageType = DamageType.Melee;
	protected string damageSound = null;
	protected BulletBaseLocalData baseLocalData = new BulletBaseLocalData();

	abstract protected void DamageTarget();

	virtual protected void Awake() {
		trans = GetComponent<Transform>();	
	}

	/// <summary>
	/// RecycleBullet can hide the renderer before the bullet goes back to the pool, so a reused
	/// bullet shows it again here when it is enabled.
	/// </summary>
	virtual public void OnEnable() {
		if (hideRendererOnStrike)
			if (GetComponent<Renderer>() != null)
				GetComponent<Renderer>().enabled = true;
	}

	public float GetBulletPower() {
		return baseLocalData.bulletPower;
	}
	
	/// <summary>
	/// targetEntity must not be null, because its impact point is read at once. A null owner gives
	/// no team data, so there are no crits, and the damage type falls back to Ranged.
	/// </summary>
	virtual public void Fired(EntityBase ownerEntity, EntityBase targetEntity) {
		this.target = targetEntity;
		this.targetPosition = target.impactSpawnPosition.position;
		this.owner = ownerEntity;
		this.teamData = owner == null ? null : owner.teamData;
		this.damageType = owner == null ? DamageType.Ranged : owner.damageType;

		if (spawnOnFire != null)
			ObjectPool.Spawn(spawnOnFire, trans.position, Quaternion.identity);

		DoBulletAction();
	}

	public void AddAdditionalBulletPower() {
		baseLocalData.bulletPower += additionalBulletPower;
	}

	/// <summary>
	/// Fills baseLocalData (power, speed, crit and hit chances) for this owner. Run it before
	/// Fired, since the flight time and damage read these values.
	/// </summary>
	virtual public void GetUpgradeData(EntityBase ownerEntity) {
		SingletonMonobehavior<BattleManager>.Instance.GetEntityLocalData<BulletBaseLocalData>(ownerEntity, baseLocalData);
	}

	/// <summary>
	/// Travel types not listed here do nothing. TravelMortarToLocation uses the mortar arc but
	/// keeps the destination fixed at launch.
	/// </summary>
	void DoBulletAction() {
		switch (travelType) {
		case BulletTravelTypes.AlreadyThere: {
			AlreadyThere();
			break;
		}
		case BulletTravelTypes.AlreadyThereDelayed: {
			AlreadyThereDelayed();
			break;
		}
		case BulletTravelTypes.StartAtTarget: {
			StartAtTarget();
			break;
		}
		case BulletTravelTypes.TravelStraightToTarget: {
			TravelStraightToTarget();
			break;
		}
		case BulletTravelTypes.TravelMortarToTarget: {
			TravelMortarToTarget();
			break;
		}
		case BulletTravelTypes.TravelMissileToTarget: {
			TravelMissileToTarget();
			break;
		}
		case BulletTravelTypes.TravelMortarToLocation: {
			TravelMortarToTarget(true);
			break;
		}
		case BulletTravelTypes.StartAtOwner: {
			StartAtOwner();
			break;
		}
		}
	}

	#region Bullet travel types
	
	//just damage the target immediately with no delay
	protected void AlreadyThere() {
		DamageTarget();
	}
	
	//damage with a delay
	protected void AlreadyThereDelayed() {
		// The same instant hit as AlreadyThere, run after bulletDelay.
		this.InvokeAsCoroutine (AlreadyThere, bulletDelay);
	}
	
	protected void StartAtOwner() {
		// Needs a non-null owner. Unlike Fired, this path reads owner directly.
		trans.position = owner.gameObject.transform.position;
		DamageTarget();
	}
	
	//start at the spot where the target is, then damage the target
	protected void StartAtTarget() {
		trans.position = target.transform.position;
		DamageTarget();
	}

	//move quickly to the target's position, damaging when reaching the target
	protected void TravelStraightToTarget() {
		StartCoroutine(TravelStraightToTargetCoroutine());
	}

	//move quickly to the target's position.
	//bullet will die when target dies if destroyIfTargetDies = true
	//if bullet reaches the target before it dies, bullet will damage
	//target once.
	protected IEnumerator TravelStraightToTargetCoroutine() {
		Vector3 startingPosition = trans.position;
		targetPosition = target.impactSpawnPosition.position;
		float timeSinceLaunch = 0;
		bool deadBulletWithNoTargetToDamage = false;

		// Flight time is distance / bulletSpeed, recomputed every frame as the target moves. For
		// example, 10 units at speed 20 gives 0.5 s. bulletSpeed must be above zero or the time is
		// never reached.
		while(timeSinceLaunch <= (Vector3.Distance(startingPosition, targetPosition) / baseLocalData.bulletSpeed)) {

			targetPosition = target.impactSpawnPosition.position;	//move towards the last known position if target moves
			
			//destroy bullet if target or owner dies
			if (BulletShouldDieEarly()) {
				deadBulletWithNoTargetToDamage = true;
				break;
			}

			var targetPos = targetPosition - startingPosition;		//vector when moving toward target
			var magnitude = targetPos.magnitude;					//distance between starting pos and target
			var moveSpot = targetPos / magnitude;					//the point in the line the bullet makes in the direction of the target
			// Direction is taken from the launch point, not from the current position, so a moving
			// target only turns the heading.
			trans.position = trans.position + moveSpot * baseLocalData.bulletSpeed * Time.deltaTime;
			
			timeSinceLaunch += Time.deltaTime;
			yield return null;
		}
		// Arrival hands off to DamageTarget. Only an early death recycles here, and then no damage
		// is dealt.
		if (!deadBulletWithNoTargetToDamage) {
			DamageTarget();
		}
		else {
			RecycleBullet();
		}
	}
	
	/// <summary>
	/// Mortar arc: the horizontal part advances linearly with progress, while the vertical
	/// difference is eased in, so most of the height change comes near the end.
	/// </summary>
	protected IEnumerator TravelMortarToTargetCoroutine(bool targetIsLocation) {
		Vector3 startingPosition = trans.position;
		targetPosition = target.impactSpawnPosition.position;
		float timeSinceLaunch = 0;
		bool deadBulletWithNoTargetToDamage = false;

		while(timeSinceLaunch <= (Vector3.Distance(startingPosition, targetPosition) / baseLocalData.bulletSpeed)) {
			
			//destroy bullet if target or owner dies
			if (BulletShouldDieEarly()) {
				deadBulletWithNoTargetToDamage = true;
				break;
			}
			
			// For a location shot the destination stays where the target stood at launch.
			if (!targetIsLocation)
				targetPosition = target.impactSpawnPosition.position;	//move towards the last known position if target moves
			
			var directionXZ = targetPosition - startingPosition;	//vector when moving toward target
			var magnitude = directionXZ.magnitude;					//distance between starting pos and target
			var timeToTarget = magnitude/ baseLocalData.bulletSpeed;
			Vector3 xzVector = UtilsMath.ProjectVectorOnPlane(Vector3.up, directionXZ);	//calculate the vector version of the xz portion of directionXZ
			Vector3 yVector = directionXZ - xzVector;
			
			// Clamped so the last frame lands on the destination instead of past it.
			float percentDone = Mathf.Clamp01(timeSinceLaunch/timeToTarget);
			xzVector = xzVector * percentDone;
			yVector = yVector * UtilsMath.EaseInQuint01(percentDone);
			trans.position = startingPosition + xzVector + yVector;
			
			timeSinceLaunch += Time.deltaTime;
			yield return null;
		}
		if (!deadBulletWithNoTargetToDamage) {
			DamageTarget();
		}
		else {
			RecycleBullet();
		}
	}
	
	/// <summary>
	/// Missile arc. Height is 2*speed*p*(1-p), a parabola that is 0 at p=0 and p=1 and peaks at
	/// p=0.5 with speed/2. With speed 10 the peak is 5 units.
	/// </summary>
	protected IEnumerator TravelMissileToTargetCoroutine(bool targetIsLocation) {
		Vector3 startingPosition = trans.position;
		targetPosition = target.impactSpawnPosition.position;
		float timeSinceLaunch = 0;
		bool deadBulletWithNoTargetToDamage = false;

		while (timeSinceLaunch <= (Vector3.Distance(startingPosition, targetPosition) / baseLocalData.bulletSpeed)) {
			//destroy bullet if target or owner dies
			if (BulletShouldDieEarly()) {
				deadBulletWithNoTargetToDamage = true;
				break;
			}

			if (!targetIsLocation)
				targetPosition = target.impactSpawnPosition.position;	//move towards the last known position if target moves

			Vector3 directionXZ = targetPosition - startingPosition;	//vector when moving toward target
			float magnitude = directionXZ.magnitude;					//distance between starting pos and target
			float timeToTarget = magnitude / baseLocalData.bulletSpeed;

			float percentDone = Mathf.Clamp01(timeSinceLaunch / timeToTarget);
			Vector3 xzVector = UtilsMath.ProjectVectorOnPlane(Vector3.up, directionXZ);	//calculate the vector version of the xz portion of directionXZ
			float yValue = (2 * baseLocalData.bulletSpeed * percentDone) - ((2 * baseLocalData.bulletSpeed * percentDone) * percentDone);

			xzVector = xzVector * percentDone;
			xzVector.y = yValue;

			// Looks at the new point before moving there, so the nose follows the arc.
			trans.LookAt(startingPosition + xzVector);
			trans.position = startingPosition + xzVector;

			timeSinceLaunch += Time.deltaTime;
			yield return null;
		}
		if (!deadBulletWithNoTargetToDamage) {
			DamageTarget();
		}
		else {
			RecycleBullet();
		}
	}
	
	protected void TravelMortarToTarget(bool targetIsLocation = false) {
		StartCoroutine(TravelMortarToTargetCoroutine(targetIsLocation));
	}

	protected void TravelMissileToTarget(bool targetIsLocation = false) {
		StartCoroutine(TravelMissileToTargetCoroutine(targetIsLocation));
	}
	#endregion

	public void setDamageSound(string sound) {
		damageSound = sound;
	}
	
	virtual protected void OnHitTarget() {
		if (spawnOnStrike != null) {
			// targetPosition is the last tracked impact point, so a target that moved is still hit
			// where it was.
			var explosion = ObjectPool.Spawn(spawnOnStrike, targetPosition, Quaternion.identity);
			checkToParentEffect(explosion);
		}
	}

	virtual protected void OnHitTarget(Vector3 pos) {
		var explosion = ObjectPool.Spawn(spawnOnStrike, pos, Quaternion.identity);
		checkToParentEffect(explosion);
	}

	virtual protected void OnHitTargetAoE(Vector3 pos, float radius) {
		var explosion = ObjectPool.Spawn(spawnOnStrike, pos, Quaternion.identity);
		checkToParentEffect(explosion);
	}

	/// <summary>
	/// Parents the effect only when asked to and when the target still has an impact point, so the
	/// effect rides along with the target.
	/// </summary>
	protected void checkToParentEffect(GameObject effect) {
		if (spawnParentEffect)
			if (target != null)
				if (target.impactSpawnPosition != null)
					effect.transform.parent = target.impactSpawnPosition.gameObject.transform;
	}

	/// <summary>
	/// One instance shared by every bullet. Every field is reassigned before each Hit, so nothing
	/// carries over from the previous hit.
	/// </summary>
	static HitEntityData hitEntityData = new HitEntityData();

	protected bool HitTarget(EntityBase targetToHit, float powerMod = 1f) {
		if (targetToHit) {
			// Damage is powerMod * bulletPower, times criticalModifier on a crit. For example,
			// power 10, powerMod 0.5 and modifier 2 give 10 on a crit and 5 otherwise.
			float outputDamage = powerMod * baseLocalData.bulletPower;
			// A crit is only rolled when the owner had team data that allows crits.
			bool didCrit = teamData != null && teamData.canCrit ? Utils.RandomChance(baseLocalData.chanceToCritical) : false;
			if (didCrit)
				outputDamage *= baseLocalData.criticalModifier;

			hitEntityData.attacker = owner;
			hitEntityData.damage = outputDamage;
			hitEntityData.damagingType = damageType;
			hitEntityData.canMiss = true;
			hitEntityData.isCrit = didCrit;
			hitEntityData.chanceToHit = baseLocalData.chanceToHit;

			var didHit = targetToHit.Hit (hitEntityData);
			// The sound plays only for hits the target reports as landed.
			if (didHit)
				if (damageSound != null)
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget(damageSound, trans);

			return didHit;
		}
		return false;
	}

	protected bool BulletShouldDieEarly() {
		// && binds tighter than ||. A null owner counts as dead, but only when destroyIfOwnerDies
		// is set.
		return destroyIfTargetDies && !target.IsAlive() || destroyIfOwnerDies && (owner == null || !owner.IsAlive());
	}

	protected void RecycleBullet() {
		// With a delay the renderer can be hidden first, so the bullet disappears while its return
		// to the pool waits. OnEnable shows it again on reuse.
		if (delayOnRecycle != 0) {
			if (hideRendererOnStrike)
				if (GetComponent<Renderer>() != null)
					GetComponent<Renderer>().enabled = false;
			this.InvokeAsCoroutine(RecycleBulletObject, delayOnRecycle);
		}
		else 
			RecycleBulletObject();
	}
	
	private void RecycleBulletObject() {
		ObjectPool.Recycle(this.gameObject);
	}


}
