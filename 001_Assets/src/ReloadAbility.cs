/*
 * Gives each completed attack a chance, read from occurenceThreshold, to fire once more right
 * away. Awake hooks Reload to the attack's postAttackAbility, and Reload rolls and calls Fire on
 * success.
 */
using UnityEngine;

class ReloadAbility : AbilityBase {

    EntityAttack eAttack;
    float percentOccurance;

    public override void SetAbilityData(AbilityData data)
    {
        percentOccurance = data.occurenceThreshold;
    }

    public void Awake()
    {
        eAttack = gameObject.GetComponent<EntityAttack>();
        if(eAttack != null)
        {
            eAttack.postAttackAbility += Reload;
        }
    }

    public void Reload()
    {
        float roll = UnityEngine.Random.Range(0f, 1f);
        if(roll <= percentOccurance)
        {
            if(eAttack != null)
            {
                eAttack.Fire();
            }
        }      
    }
}
