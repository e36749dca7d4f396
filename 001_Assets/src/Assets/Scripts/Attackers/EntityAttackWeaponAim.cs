/*
 * Turns a weapon toward the entity's aggro target at a capped rate and rotates bullet spawn points
 * to match. Awake creates a reference child under the weapon at the pivot's offset. Each aim check
 * pitches the weapon, then moves it so that reference point lands back on the pivot, and stores
 * the angle GetBulletSpawnPosition uses. Death resets the weapon's local pose.
 */
using System;
using UnityEngine;

public class EntityAttackWeaponAim : EntityAttack
{
	private const string kLevelEditorObjectName = "EntityAttackWeaponAimReferenceObject";
	public Transform weaponTrans;
	public Transform weaponPivotTrans;
	private Transform levelEditorReferenceObject;
	private float currentWeaponAngle;
	
	protected override void Awake()
	{
		base.Awake();
		// The child sits where the pivot sits relative to the weapon, so after a rotation weapon
		// minus child position is the rotated pivot-to-weapon vector.
		Vector3 offset = weaponPivotTrans.localPosition - weaponTrans.localPosition;
		GameObject referenceObject = new GameObject(kLevelEditorObjectName);
		levelEditorReferenceObject = referenceObject.transform;
		levelEditorReferenceObject.parent = weaponTrans;
		levelEditorReferenceObject.localPosition = offset;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		myEntity.onDeathAction += OnEntityDeath;
	}
	
	public void OnDrawGizmos()
	{
		if (myEntity == null)
		{
			return;
		}
		Gizmos.color = Color.red;
		Vector3 val = weaponTrans.position - levelEditorReferenceObject.position;
		Gizmos.DrawLine(weaponPivotTrans.position, weaponPivotTrans.position + val);
	}
	
	protected override bool IsAimedAtTarget(Vector3 targetDir2D)
	{
		bool isAimed = base.IsAimedAtTarget(targetDir2D);
		// Kept as separate statements so the weapon still turns when the base check fails.
		bool weaponAimed = RotateWeaponToAim(targetDir2D);
		return isAimed && weaponAimed;
	}

	protected virtual bool RotateWeaponToAim(Vector3 targetDir2D)
	{
		Vector3 toTarget = myEntity.aggroTarget.transform.position - weaponPivotTrans.position;
		float targetAngle = Vector3.Angle(targetDir2D, toTarget);
		// A target above the pivot gets a negative angle to match the sign of the x euler
		// rotation.
		if (Vector3.Dot(toTarget, Vector3.up) > 0f)
		{
			targetAngle = 0f - targetAngle;
		}
		Vector3 eulerAngles = weaponTrans.rotation.eulerAngles;
		// Maps 0..360 euler output to -180..180, e.g. 350 becomes -10.
		float currentAngle = Mathf.DeltaAngle(0f, eulerAngles.x);
		float angleLeft = targetAngle - currentAngle;
		float maxTurn = sharedData.attackMaxTurnDegrees * Time.deltaTime;
		// E.g. 90 degrees per second at deltaTime 0.02 caps the step at 1.8, so 10 degrees left
		// turns only 1.8.
		float turn = Mathf.Clamp(angleLeft, 0f - maxTurn, maxTurn);
		float newAngle = currentAngle + turn;
		currentWeaponAngle = newAngle;
		weaponTrans.rotation = Quaternion.Euler(newAngle, eulerAngles.y, eulerAngles.z);
		Vector3 offset = weaponTrans.position - levelEditorReferenceObject.position;
		weaponTrans.position = weaponPivotTrans.position + offset;
		return Mathf.Approximately(newAngle, targetAngle);
	}
	
	protected override Vector3 GetBulletSpawnPosition()
	{
		var bulletSpawnPosition = base.GetBulletSpawnPosition();
		// Rotates the base spawn point about the pivot, around the entity's right axis, by the
		// stored angle converted to radians.
		var vector = UtilsMath.RotateAroundArbitraryAxis(bulletSpawnPosition, weaponPivotTrans.position, myEntity.transform.right, (0f - currentWeaponAngle) * ((float)Math.PI / 180f));
		return vector;
	}

	private void OnEntityDeath()
	{
		weaponTrans.localPosition = Vector3.zero;
		weaponTrans.localRotation = Quaternion.identity;
	}
}
