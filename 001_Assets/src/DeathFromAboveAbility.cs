/*
 * Makes some shots use a mortar bullet. The handler hooked to the attack's alternate fire rolls
 * against the occurrence chance, swaps in the mortar prefab on success and fires. The post-fire
 * hook then restores the prefab cached in Awake.
 */
using UnityEngine;

class DeathFromAboveAbility : AbilityBase
{

    EntityAttack fireAttack;

    GameObject defaultBullet;
    GameObject mortarBullet;

    float occurrence;
    
    public override void SetAbilityData(AbilityData data)
    {
        mortarBullet = UnityEngine.Resources.Load<GameObject>(data.altnernateBullet);
        occurrence = data.occurenceThreshold;
    }

    public void Awake()
    {
        fireAttack = gameObject.GetComponent<EntityAttack>();
        if(fireAttack != null)
        {
            // Cached before any swap so that ResetDefaultBullet can put it back after every shot.
            defaultBullet = fireAttack.BulletPrefab;
            fireAttack.alternateFireAbility += MortarFire;
            fireAttack.postFireAbility += ResetDefaultBullet;
        }
    }

    public void MortarFire()
    {
        if(fireAttack == null)
        {
            return;
        }

        float roll = UnityEngine.Random.Range(0f, 1f);
        // Unity's float Range includes both ends, so an occurrence of 1 always picks the mortar.
        if (roll <= occurrence)
        {
            fireAttack.BulletPrefab = mortarBullet;
        }
        fireAttack.Fire();
    }

    public void ResetDefaultBullet()
    {
        if( fireAttack != null)
        {
            fireAttack.BulletPrefab = defaultBullet;
        }
    }
}
