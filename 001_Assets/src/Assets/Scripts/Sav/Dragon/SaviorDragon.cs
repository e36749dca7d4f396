using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using Random = UnityEngine.Random;

public class SaviorDragon : SaviorBase {
	public Transform dragonTrans;
	public Transform mouthFire;
	public Transform groundFire;
	
	public GameObject fireGroundPrefab;
	public DragonMovement[] movement;
	
	public string dragonRoardSound;
	public float dragonRoarDelay;
	public string cracklingFireSound;
	public float cracklingFireDelay;
	
	#region Hidden Public Fields
	
	public float attackRate = 0.4f;
	public float speed = 0.2f;
	
	[Range(0, 1f)] public float startFire = 0.1f;
	[Range(0, 1f)] public float endFire = 0.9f;
	
	#endregion
	
	ParticleSystem mouthFireParticle;
	ParticleSystem groundFireParticle;
	float currentTime = 0f;
	bool isAttacking = false;
	int nextSegment = 0;
	float attackRateCount = 0f;
	
	void Start() {
		// Hide it by placing it in the beginning of the path
		dragonTrans.position = movement[0].Evaluate(0f);
		
		mouthFireParticle = mouthFire.GetComponentInChildren<ParticleSystem>();
		groundFireParticle = groundFire.GetComponentInChildren<ParticleSystem>();
	}
	
	public override void DeploySavior(SaviorType saviorType, int playerTeamId) {
		// Override default activation method
		base.DeploySavior(saviorType, playerTeamId);
		
		// Reset time
		currentTime = 0f;
		attackRateCount = 0f;
		isAttacking = false;
		nextSegment = 0;
		
		// Resolve effects
		UseConsumeableSavior();
		
		if (SingletonMonobehavior<AchievementManager>.Exists) {
			SingletonMonobehavior<AchievementManager>.Instance.UnlockAchievement(
				SingletonMonobehavior<AchievementManager>.Instance.firstMultiplayerGame);
		}
	}
	
	// Update is called once per frame
	void Update() 
	{	
		// Make sure dragon (child) isn't missing
		if (dragonTrans == null) return;
		
		// Advance the time
		currentTime += Time.deltaTime * speed;
		
		// If current time is above 100%, then restart and go to next segment		
		var modulatedTime = currentTime;
		if (modulatedTime >= 1f) {
			// Stop if the battle is over
			if (BattleManager.Exists && !BattleManager.battleGoing) {
				RecycleSavior();
				return;
			}
			
			// Increment Time
			currentTime--;
			
			// Advance to next segment
			nextSegment++;
			if (nextSegment==1) {
				// Play Sound
				MasterAudio.PlaySound3DAndForget(dragonRoardSound, transform, true, 1f, 1f, dragonRoarDelay);
			}
		}
		
		// If we went out of range, return
		if (nextSegment>=movement.Length) {
			RecycleSavior();
			return;
		}
		
		// Alpha equation
		var nextPosition = movement[nextSegment].Evaluate(currentTime);
		dragonTrans.LookAt(nextPosition);
		dragonTrans.position = nextPosition;
		
		// for breathing fire
		isAttacking = currentTime >= startFire && currentTime <= endFire;
		
		mouthFireParticle.enableEmission = isAttacking;	
		groundFireParticle.enableEmission = isAttacking;
	}
	
	void LateUpdate() {
		// Check fire breathing
		var firePos = mouthFire.position;
		var fireDir = mouthFire.forward;
		
		// Fire on ground logic
		var fireRay = new Ray(firePos, fireDir);
		var detectedPlane = new Plane(Vector3.up, Vector3.zero);
		
		// Set position (and hide it until confirm that it's inside)
		float enter = 0f;
		if (detectedPlane.Raycast(fireRay, out enter)) {
			var raycastedPoint = fireRay.GetPoint(enter);
			
			// Move the object on the ground
			groundFire.position = raycastedPoint;
		}
			
		if (!isAttacking) return;	// no point in reaching here
		
		// Calculate if time to do burninations
		if (attackRateCount <= 0f)
		{
			ScorchTheGround();
			
			// Update time
			attackRateCount += attackRate;
		}
		
		attackRateCount -= Time.deltaTime;
	}

	void OnDrawGizmosSelected() {
		if (!isAttacking) return;
		
		Gizmos.color = Color.red;
		GizmosEx.DrawFlatWireCircle(groundFire.position, baseData.saviorRadius);
	}
	
	protected void ScorchTheGround() {
		// Area of effect
		var noYBoundPosition = groundFire.position;
		noYBoundPosition.y = 0; // Create an imaginary flat plane to detect
		
		Utils.AoeOnEntities(noYBoundPosition, baseData.saviorRadius, targetMask, 
			overlapCircleCollision, aoeEffectCallback);
		
		// -- for ground fire
		CreateAoEFire(noYBoundPosition);
	}
	
	protected SaviorFireGround CreateAoEFire(Vector3 location) {
		// Create the object
		var createdGround = (GameObject)Instantiate(fireGroundPrefab, location, Quaternion.identity);
		
		// Play audio
		MasterAudio.PlaySound3DAndForget(cracklingFireSound, createdGround.transform, true, 1f, 1f, cracklingFireDelay);
		
		// -- Store the script for later
		var script = createdGround.GetComponent<SaviorFireGround>();
		script.Setup(PlayerId, 
			baseData.saviorRadius, 
			baseData.saviorPower, 
			baseData.effectRate);
		
		// Tell it to die in 'x' seconds
		script.InvokeAsCoroutine(script.Kill, baseData.saviorLifetime);
		
		// Return and allow modifications
		return script;
	}
	
	protected override void ProcessSaviorKills() { }
}
