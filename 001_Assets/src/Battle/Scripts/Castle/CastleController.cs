/*
 * Sets up one player's castle in battle. It spawns the castle entity and its cannons from the
 * pool, registers with the battle manager and listens for intro, skip and defeat commands.
 * Initialize must run first because it stores the player id that the entity, cannon and team
 * lookups use. The intro animation is held on its first frame until StartIntro or a skip releases
 * it, and either path ends in OnDoneWithIntro broadcasting IntroEnd. Hits on the castle entity go
 * through OnCastleHit into the inherited damage state, the hit effects and the cannon controllers,
 * and ShutDownAnimationAndFX winds everything down.
 */
using UnityEngine;
using System.Collections;

public class CastleController : CastleDamageState {

	public GameObject castleEntityPrefab;
	public GameObject cannonPrefab;
	public Animation castleAnimator;
	public Vector3 castleEntityOffset;
	/// <summary>
	/// Cached length of the intro clip, or 0 when there is no animator; OnSkipIntroCommand clamps
	/// the remaining intro time to it.
	/// </summary>
	private float mCastleAnimationLength = 0;
	public GameObject finalHitFXPrefab;
	public float skipSpeed = 4.0f;

	/// <summary>
	/// Clip time, in seconds, that a skip fast-forwards to before the intro counts as finished.
	/// </summary>
	public float humanCastleDrawbridgeDropTime = 2.5f;
	public float castleAnimationOffset = 2.2f;
	/// <summary>
	/// Seconds over which ShutDownAnimationAndFX slows the animation to a stop; at the default of 0
	/// the animator stops at once.
	/// </summary>
	public float timeForAnimationsToSlow = 0f;

	public CastleCannonController[] cannonControllers = null;

	protected int playerId = 0;
	public Transform[] SpawnPositions;

	private EntityBase mCastleEntity;

	public float CastleAnimationLength {
		get { return mCastleAnimationLength; }
	}
	public EntityBase CastleEntity {
		get { return mCastleEntity; }
		private set { mCastleEntity = value; }
	}

	public void Initialize(int newPlayerId) {
		playerId = newPlayerId;
		//register events
		SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.IntroStart, OnStartIntroCommand);
		SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.PlayerDefeated, OnPlayerDefeatedCommand);
		SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.IntroSkip, OnSkipIntroCommand);
		base.Initialize();
		// Resets the inherited last-state index from the damageStates array after base.Initialize,
		// so the state clamp uses this array's size.
		lastState = damageStates.Length - 1;
		// The castle entity gets rail id -1. playerId must already be set, because the entity
		// type, team layer and owner all come from it.
		CreateEntity(-1);
		CreateCastleCannons();
		SingletonMonobehavior<BattleManager>.Instance.AssignPlayerCastle(playerId, this);
		// Starts the intro clip at time 0 with speed 0, so it holds its first frame until
		// StartIntro or a skip raises the speed.
		if(castleAnimator != null) {
			castleAnimator[MEC.CastleStrings.Get(43299)].time = 0.0f;
			castleAnimator[MEC.CastleStrings.Get(43299)].speed = 0;
			castleAnimator.Play(MEC.CastleStrings.Get(43299));
			mCastleAnimationLength = castleAnimator[MEC.CastleStrings.Get(43299)].length;
		}else {
			mCastleAnimationLength = 0;
		}
	}

	public void OnDestroy() {
		// Unregisters only while the command singleton still exists, so teardown after that
		// singleton is gone skips this step.
		if(SingletonMonobehavior<CommandController>.Exists) {
			SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.IntroStart, OnStartIntroCommand);
			SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.PlayerDefeated, OnPlayerDefeatedCommand);
			SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.IntroSkip, OnSkipIntroCommand);
		}
	}
	private void OnDrawGizmosSelected() {
		if(castleEntityPrefab) {
			Gizmos.color = Color.green;
			var offset = transform.rotation * castleEntityOffset;
			var cEntity = castleEntityPrefab.GetComponent<EntityCastle>();
			Utils.GizmosDrawCircleXz(transform.position + offset, cEntity.castleRadius, true, 24);
		}
	}

	protected void OnStartIntroCommand(Command cmd) {
		var castleCmd = cmd as CommandCastleIntroStart;
		this.InvokeAsCoroutine(StartIntro, castleCmd.delayStart);
	}
	protected void OnSkipIntroCommand(Command cmd) {
		if(castleAnimator != null) {
			castleAnimator[MEC.CastleStrings.Get(43299)].speed = skipSpeed;
			// Time left until the drawbridge point, never negative and at most the clip length.
			// With skipSpeed 4 and clip time 1.0, the remainder is 2.5 - 1.0 = 1.5, and IntroEnd
			// follows after 1.5 / 4 = 0.375 seconds.
			float remainTime = Mathf.Clamp(humanCastleDrawbridgeDropTime - castleAnimator[MEC.CastleStrings.Get(43299)].time, 0, mCastleAnimationLength);
			this.InvokeAsCoroutine(OnDoneWithIntro, remainTime / skipSpeed);
		}
	}

	protected void StartIntro() {
		if(castleAnimator) {
			var stateA = castleAnimator[MEC.CastleStrings.Get(43299)];
			stateA.speed = 1;
			// Queues the second clip after the intro clip, while the IntroEnd timer runs for the
			// intro clip's length only.
			castleAnimator.CrossFadeQueued(MEC.CastleStrings.Get(41795));
			var clip = castleAnimator.GetClip(MEC.CastleStrings.Get(43299));
			this.InvokeAsCoroutine(OnDoneWithIntro, clip.length);
		} else {
			OnDoneWithIntro();
		}
	}

	protected void OnDoneWithIntro() {
		if(castleAnimator != null) {
			// Restores normal speed in case a skip had raised it.
			castleAnimator[MEC.CastleStrings.Get(43299)].speed = 1f;
		}
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(CommandId.IntroEnd));
	}

	protected void OnPlayerDefeatedCommand(Command cmd) {
		var userCmd = cmd as UserCommand;
		if(playerId == userCmd.PlayerId) {
		}
	}

	protected void OnCastleHit(HitEntityData hitData) {
		// The castle entity's health fraction drives the inherited damage state, so half health is
		// passed on as 0.5.
		var newHPPercentage = CastleEntity.GetCurrentHealth() / CastleEntity.GetTotalHealth();
		SetDamageState(newHPPercentage);

		// Only player 0's castle shakes the battle camera; other castles jitter their own
		// transform through PlayCriticalHitEffects.
		var shakeCamera = playerId == 0;
		PlayCastleDamageEffect(shakeCamera);

		UpdateCannonControllers();
	}

	public void PlayCastleDamageEffect(bool shakeCamera = false) {
		if(shakeCamera) {
			if(SingletonMonobehavior<BattleManager>.Exists) {
				SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera().ShakeCamera(1f);
			}
		} else {
			PlayCriticalHitEffects(1f);
		}
		OnDamage();
	}

	protected void UpdateCannonControllers() {
		var state = CurrentState;
		int i = 0;
		// Each cannon controller receives the current damage state index, so the cannons follow
		// the castle's damage state.
		for(; i < cannonControllers.Length; ++i) {
			cannonControllers[i].UpdateCannon(state);
		}
	}

	public void SetCannonCanAttack(bool canAttack) {
		var state = CurrentState;
		for(int i = 0; i < cannonControllers.Length; ++i) {
			cannonControllers[i].AssignCanAttackOverride(canAttack, state);
		}
	}

	public void ShutDownAnimationAndFX() {
		ParticleSystem[] particleEffects = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		if(particleEffects != null) {
			foreach(ParticleSystem p in particleEffects) {
				p.Stop(true);
			}
		}
		// Swaps in the final-hit prefab so that the OnDamage call inside PlayCastleDamageEffect
		// spawns it, with a camera shake instead of a local jitter.
		damageEffectPrefab = finalHitFXPrefab;
		PlayCastleDamageEffect(true);
		if(castleAnimator != null)
			this.StartCoroutine(WaitAndShutDown(timeForAnimationsToSlow));
	}

	IEnumerator WaitAndShutDown(float duration) {
		float timer = 0;
		while(timer < duration) {
			float progress = timer / duration;
			if(castleAnimator != null) {
				// Each frame moves the speed toward 0 by a smoothstep of the elapsed fraction, so
				// the slowdown starts gently and ends near a standstill.
				castleAnimator[MEC.CastleStrings.Get(41795)].speed = Mathf.Lerp(castleAnimator[MEC.CastleStrings.Get(41795)].speed, 0, Mathf.SmoothStep(0f, 1f, progress));
				castleAnimator.Play(MEC.CastleStrings.Get(41795));
			}
			timer += Time.deltaTime;
			yield return null;
		}
		castleAnimator.Stop();
	}

	protected void CreateEntity(int railId) {
		if(castleEntityPrefab != null) {
			var go = ObjectPool.Spawn(castleEntityPrefab);
			if(go) {
				CastleEntity = go.GetComponent<EntityBase>();
				// Parents the entity to the castle and places it at the offset turned by the
				// castle's rotation, then calls TransformUpdated after the move.
				CastleEntity.transform.parent = trans;
				//get castles rotation
				Vector3 offset = transform.rotation * castleEntityOffset;
				CastleEntity.transform.position = gameObject.transform.position + offset;
				CastleEntity.TransformUpdated();
				//get new data
				var battleMgr = SingletonMonobehavior<BattleManager>.Instance;
				var entityType = battleMgr.GetCastleEntityType(playerId);
				var teamData = battleMgr.GetPlayerTeamData(playerId);
				int entityLayer = (int)teamData.castleLayer;
				GenericEntityData sharedData = null;
				battleMgr.GetEntitySharedData(entityType, out sharedData);
				var intializeData = new EntityIntializeInfo() {
					type = entityType,
					damageType = sharedData.damageType,
					layer = entityLayer,
					playerId = playerId,
					railId = railId
				};
				CastleEntity.Initialize(intializeData);
				// Every hit on the castle entity now runs OnCastleHit, which updates the damage
				// state, the effects and the cannons.
				CastleEntity.onHitAction += OnCastleHit;
			}
		}
	}
	protected void CreateCastleCannons() {
		for(int i = 0; i < cannonControllers.Length; ++i) {
			var controller = cannonControllers[i];
			CreateCastleCannon(controller);
		}
	}

	protected void CreateCastleCannon(CastleCannonController controller) {
		// The state is read before spawning, so the cannon is handed to its controller already
		// matching the castle's current damage state.
		var state = CurrentState;
		if(cannonPrefab != null) {
			var go = ObjectPool.Spawn(cannonPrefab);
			if(go) {
				var cEntity = go.GetComponent<EntityBase>();
				var battleMgr = SingletonMonobehavior<BattleManager>.Instance;
				var entityType = battleMgr.GetCannonEntityType(playerId);
				var teamData = battleMgr.GetPlayerTeamData(playerId);
				int entityLayer = (int)teamData.towerLayer;
				GenericEntityData sharedData = null;
				battleMgr.GetEntitySharedData(entityType, out sharedData);

				var castleCannon = cEntity.GetComponent<EntityCastleCannon>();
				// The cannon is assigned to its controller before Initialize. Unlike the castle
				// entity, it gets no rail id.
				controller.AssignCannon(castleCannon, state);
				cEntity.transform.localRotation = Quaternion.identity;
				var intializeData = new EntityIntializeInfo() {
					type = entityType,
					damageType = sharedData.damageType,
					layer = entityLayer
				};
				intializeData.playerId = playerId;
				cEntity.Initialize(intializeData);
			}
		}
	}

	void PlayCriticalHitEffects(float duration) {
		this.StartCoroutine(_Shake(duration));
	}

	IEnumerator _Shake(float duration) {
		// The timer drops three times faster than real time, so a duration of 1 jitters for about
		// a third of a second. Afterwards the castle returns to local zero, where CastleSpawner
		// placed it.
		for(float timer = duration; timer > 0; timer -= Time.deltaTime * 3f) {
			transform.localPosition = UnityEngine.Random.insideUnitSphere * 0.015f;
			yield return null;
		}
		transform.localPosition = Vector3.zero;
	}
}
