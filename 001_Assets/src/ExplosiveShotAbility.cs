/*
 * After each shot, may spawn a fire hazard at the current aggro target. Awake hooks SpawnFire to
 * the attack's post-fire event, and each call rolls against the occurrence chance. On success it
 * configures the spawned hazard's radius, damage rate and power value from the ability data, then
 * schedules its Kill.
 */
using UnityEngine;

class ExplosiveShotAbility : AbilityBase {

    GameObject fireHazardPrefab;
    EntityAttack entityAttack;
    EntityAggro entityAggro;
    float occurance;
    float dmgRate;
    float radius;
    float time;

    public override void SetAbilityData(AbilityData data)
    {
        fireHazardPrefab = UnityEngine.Resources.Load<GameObject>(data.altnernateBullet);
        occurance = data.occurenceThreshold;
        radius = data.targetRadius;
        time = data.power;
        dmgRate = data.damageRate;
    }

    public void Awake()
	{
        entityAttack = gameObject.GetComponent<EntityAttack>();
        entityAggro = gameObject.GetComponent<EntityAggro>();
        if (entityAttack != null) {
            entityAttack.postFireAbility += SpawnFire;
        }
	}

    public void SpawnFire()
    {
        // Without a target there is no position to spawn at, so the roll is skipped.
        if(entityAggro.AggroTarget == null)
        {
            return;
        }

        float roll = UnityEngine.Random.Range(0f, 1f);
        if(roll <= occurance)
        {
            GameObject fireHazard = Instantiate(fireHazardPrefab,entityAggro.AggroTarget.transform.position,Quaternion.identity) as GameObject;
            SaviorFireGround fGround = fireHazard.GetComponent<SaviorFireGround>();
            // The radius, the power value stored as time and the damage rate all come from
            // SetAbilityData.
            fGround.Setup(1, radius, time, dmgRate);
            fGround.InvokeAsCoroutine(fGround.Kill,8);
        }

    }
}
