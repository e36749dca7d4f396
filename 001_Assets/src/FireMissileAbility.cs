/*
 * Replaces some shots with a large bullet aimed at a random nearby enemy. FireMissile is hooked to
 * the attack's alternate fire. When the roll fails or no enemy is in range, it falls back to a
 * normal Fire. ResetDefaultBullet runs after firing and restores the prefab cached in Awake.
 */
using UnityEngine;

class FireMissileAbility : AbilityBase {

    EntityAggro aggro;
    EntityAttack eAttack;
    GameObject largeBullet;
    GameObject defaultBullet;
    float percentOccurance;
    float radius;

	public override void SetAbilityData (AbilityData data)
	{
        largeBullet = UnityEngine.Resources.Load<GameObject>(data.altnernateBullet);
        percentOccurance = data.occurenceThreshold;
        radius = data.targetRadius;
	}

    public void Awake()
    {
        eAttack = gameObject.GetComponent<EntityAttack>();
        aggro = gameObject.GetComponent<EntityAggro>();
        if(eAttack != null)
        {
            defaultBullet = eAttack.BulletPrefab;
            eAttack.alternateFireAbility += FireMissile;
            eAttack.postFireAbility += ResetDefaultBullet;
        }
    }

    public void FireMissile()
    {
        if (eAttack == null)
        {
            return;
        }
        float roll = UnityEngine.Random.Range(0f, 1f);
        if (roll <= percentOccurance)
        {
            // With no battle manager, no shot is made at all; it is not turned into a normal Fire.
            if (!BattleManager.Exists) { return; }
            CircleCollision[] overlapB = BattleManager.GetOverlapCircleArray();
            // Fills the shared overlap buffer around this unit and returns the hit count; only the
            // first count entries are valid for this call.
            int count = CollisionManager.OverlapCircle(aggro.MyEntity.transform.position, radius, overlapB, Utils.GetPlayerEnemyMask(0, true, false));

            if (count <= 0)
            {
                eAttack.Fire();
                return;
            }
            // The integer Range excludes its maximum, so a count of 3 picks index 0, 1 or 2.
            int rndinC = UnityEngine.Random.Range(0,count);
            EntityBase target = overlapB[rndinC].gameObject.GetComponent<EntityBase>();
            // If the chosen collider has no EntityBase, nothing is fired for this shot.
            if( target != null)
            {
                eAttack.BulletPrefab = largeBullet;
                eAttack.FireAtTarget(aggro.MyEntity, target);
            }
        }
        else
        {
            eAttack.Fire();
        }
    }

    public void ResetDefaultBullet()
    {
        if (eAttack != null)
        {
            eAttack.BulletPrefab = defaultBullet;
        }
    }
}
