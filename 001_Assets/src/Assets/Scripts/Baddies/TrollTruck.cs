/*
 * Drives a truck unit that, once summoned for a player, plays its intro animations and, on every
 * physics step while its model is active, kills enemy units it overlaps and checks its distance to
 * the enemy castle's ramp point. Once within collisionRadius of that point, it leaves movement,
 * rail and collision handling and a coroutine moves it along a Bezier curve and then a straight
 * bridge segment. After the final animation it plays particles, despawns, hides the model and
 * passes Finished to InvokeAsCoroutine with 2.0f. OnDestroy raises Finished itself unless
 * cleanedUp is set.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using Action=System.Action;

[RequireComponent(typeof(CircleCollision), typeof(EntityBase))]
public class TrollTruck : MonoBehaviour
{
	public Transform   truckModel;
	public BezierPath  path;
	public float       collisionRadius = 1.0f;
	public AnimationCurve pathFunc;
	public float       BridgeLength    = 1.0f;
	public string truckRevSound;
	public float truckRevDelay;
	public string truckDrive;
	public float truckDriveDelay;
	public string truckExplosion;
	public float truckExplosionDelay;
	private EntityBase      _entityBase;
	private Animation       _animation;
	private Transform       _targetRampRayCast;
	private int             _killCount = 0;
	/// <summary>
	/// A single command object is reused for every kill, so Unit is overwritten right before each
	/// broadcast.
	/// </summary>
	private CommandKillUnit _commandKillUnit = new CommandKillUnit(null);
	/// <summary>
	/// Stays 0 until CallUponTheDestructiveForceThatIsTheTrollTruck sets it from the summoning
	/// player's id.
	/// </summary>
	private int             _playerMask           = 0;
	/// <summary>
	/// Latch that makes the ramp handoff run once and stops the curve endpoints from being
	/// rewritten while the curve is being followed.
	/// </summary>
	private bool            didRammedRampFirstTime = false;
	public  bool            cleanedUp;
	public  GameObject      shadow;

	public event Action Finished = delegate {};

	public int UnitsKilled
	{
		get { return _killCount; }
	}

	public void CallUponTheDestructiveForceThatIsTheTrollTruck(int heWhoHasSummonedTheFourWheeledBringerOfDeath)
	{
		_playerMask = Utils.GetPlayerEnemyMask(heWhoHasSummonedTheFourWheeledBringerOfDeath);
		StartCoroutine(HaveARide());
	}

	private void KillOverlappedUnits()
	{
		var list = BattleManager.GetOverlapCircleArray();
		// Uses a fixed 0.5 radius, unrelated to collisionRadius; only the first count entries of
		// the shared array are valid for this call.
		var count = CollisionManager.OverlapCircle(_entityBase.collision.transform.position, 0.5f, list, _playerMask, 0);
		for (var i = 0; i < count; i++)
		{
			EntityBase unit = list[i].myEntity;

			if (unit != null)
			{
				_commandKillUnit.Unit = unit;
				SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(_commandKillUnit);
				_killCount++;
			}
		}
	}

	private void FixedUpdate()
	{
		// Hiding the model at the end of MoveAlongCurve is what stops both killing and ramp
		// checks.
		if (truckModel.gameObject.activeSelf)
		{
			KillOverlappedUnits();

			RampMovement();
		}
	}

	private void RampMovement()
	{
		if (_targetRampRayCast == null)
			return;

		if (!didRammedRampFirstTime)
		{
			// Recomputed every step so the curve starts from the truck's current position and
			// heading when the handoff happens.
			CalculateTargetPath();
		}

		var dir = _targetRampRayCast.position - transform.position;
		// With collisionRadius 1.0, a truck 0.8 from the ramp point triggers the handoff; at 1.2
		// it keeps driving.
		if (!didRammedRampFirstTime && dir.magnitude <= collisionRadius)
		{
			didRammedRampFirstTime = true;
			// Movement, rail and collision are all released so only the coroutine moves the
			// transform from here on.
			GetComponent<EntityMovement>().SetMove(false);
			_entityBase.collision.RemoveFromRailSegment();

			SingletonMonobehavior<CollisionManager>.Instance.RemoveCircle(_entityBase.collision);
			SingletonMonobehavior<RailManager>.Instance.RemoveUnitFromRail(_entityBase);

			StartCoroutine(MoveAlongCurve());
		}
	}

	private void CalculateTargetPath()
	{
		if (_targetRampRayCast == null)
			return;
		
		var p = path;
		p.Point1    = transform.position;
		p.Tangent1  = transform.forward;
		p.Point2    = _targetRampRayCast.position;
		p.Tangent2  = _targetRampRayCast.forward;
	}

	private bool SetRayCastTarget()
	{
		var otherPlayer = SingletonMonobehavior<BattleManager>.Instance.GetPlayerEnemyTeamId(_entityBase.playerId);
		var castleCtrl  = SingletonMonobehavior<BattleManager>.Instance.GetPlayerCastle(otherPlayer);
		if (castleCtrl == null)
		{
			Debug.LogError("Castle Controller not found.");
			return false;
		}

		// Returns false with a log if the castle or this child is missing, leaving the target null
		// so RampMovement always returns early.
		_targetRampRayCast = castleCtrl.trans.FindChild("rail.ram.down.front");
		if (_targetRampRayCast == null)
		{
			Debug.LogError("Target ray cast was not found!");
			return false;
		}

		return true;
	}

	IEnumerator HaveARide()
	{
		_animation.wrapMode = WrapMode.Once;
		_animation.Play("RampLoop");
		_animation.CrossFadeQueued("RampDrive", 0.5f);
		yield return StartCoroutine(WaitForAnimationFinished("RampDrive"));
	}

	IEnumerator WaitForAnimationFinished(string name)
	{
		while (_animation.IsPlaying(name))
		{
			yield return null;
		}


		// RampDrive plays the drive sound; any other name plays the explosion sound.
		if (name.Equals("RampDrive"))
		{
			MasterAudio.PlaySound3DAndForget(truckDrive, transform, true, 1, 1, truckDriveDelay);
		}
		else
		{
			MasterAudio.PlaySound3DAndForget(truckExplosion, transform, true, 1, 1, truckExplosionDelay);
		}
	}

	IEnumerator MoveAlongCurve()
	{
		var speed = GetComponent<VelocityAccumulator>().Velocity;
		// Velocity is used as a fixed distance step per frame, not scaled by frame time.
		var totalTime = speed;
		var length = path.GetLength();

		var lastPosition = path.Evaluate(0.0f);
		// With velocity 0.5 and curve length 10, time runs 0.5, 1.0 … 9.5, giving t from 0.05 to
		// 0.95 over 19 frames; t = 1 is never evaluated.
		for (var time = totalTime; time < length; time += totalTime)
		{
			var t = (time / length);
			var ev = path.Evaluate(t);
			// An unchanged position gets an extra frame of waiting before moving on.
			if (lastPosition == ev)
				yield return null;

			transform.LookAt(ev);
			transform.position = ev;
			lastPosition = ev;
			yield return null;
		}

		var travelLength = BridgeLength;
		lastPosition = transform.position;
		for (var time = totalTime; time < travelLength; time += totalTime)
		{
			var t = (time / travelLength);
			// Slides from the ramp point backwards along its forward axis by BridgeLength; with
			// BridgeLength 1.0 and velocity 0.5 this is a single step at t = 0.5.
			var ev = Vector3.Lerp(_targetRampRayCast.position, _targetRampRayCast.position - _targetRampRayCast.forward * BridgeLength, t);
			if (lastPosition == ev)
				yield return null;

			transform.LookAt(ev);
			transform.position = ev;
			lastPosition = ev;
			yield return null;
		}
		MasterAudio.StopAllSoundsOfTransform(transform);
		MasterAudio.PlaySound3DAtTransform(truckRevSound, transform, 1, 1, truckRevDelay);

		_animation.wrapMode = WrapMode.Once;
		// RampDrive is made additive before cross-fading to RampMove.
		_animation["RampDrive"].blendMode = AnimationBlendMode.Additive;
		_animation.CrossFade("RampMove", 0.5f);

		yield return StartCoroutine(WaitForAnimationFinished("RampMove"));

		shadow.SetActive(false);
		foreach (var particles in GetComponentsInChildren<ParticleSystem>())
		{
			particles.Play();
		}

		// A short pause lets the particles show before the entity despawns.
		yield return new WaitForSeconds(0.25f);

		_entityBase.Despawn(false);
		truckModel.gameObject.SetActive(false);

		this.InvokeAsCoroutine(Finished, 2.0f);
	}

	void Awake()
	{
		var entity = GetComponent<EntityBase>();
		if (entity != null)
			_entityBase = entity;

		_animation  = GetComponentInChildren<Animation>();
		SetRayCastTarget();
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		Vector3 position  = transform.position;
		Vector3 direction = transform.forward;
		GizmosEx.DrawArrow(position, position + direction);

		if (_targetRampRayCast != null)
		{
			Gizmos.color = Color.green;
			GizmosEx.DrawFlatWireCircle(_targetRampRayCast.position, collisionRadius);
			GizmosEx.DrawArrow(_targetRampRayCast.position, _targetRampRayCast.position + -_targetRampRayCast.forward * BridgeLength);
		}

		// Also rewrites the curve endpoints in the editor so the selected truck's curve follows
		// its current pose.
		CalculateTargetPath();
	}

	void OnDestroy()
	{
		// When cleanedUp is true, destruction neither stops sounds nor raises Finished.
		if (cleanedUp)
		{
			return;
		}
		MasterAudio.StopAllSoundsOfTransform(transform);
		Finished();
	}
}
