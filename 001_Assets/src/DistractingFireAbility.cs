/*
 * Each frame, lowers the armor of this unit's aggro target while that target is aiming at
 * something else. When the target aims at this unit, or when this unit switches targets, the base
 * armor for the target's type is put back.
 */
using UnityEngine;

class DistractingFireAbility : AbilityBase {

    EntityAggro eAggro;
    float negativeArmor;
    EntityHealth lastHealth;
    float lastBaseArmor;

    public override void SetAbilityData(AbilityData data)
    {
        negativeArmor = data.power;
    }

    public void Awake()
    {
        eAggro = gameObject.GetComponent<EntityAggro>();
    }

    public void Update()
    {
        var eBase = eAggro.AggroTarget;
        if(eBase == null)
        {
            return;
        }

        var localData = new EntityHealthLocalData();
        // Fills localData with the per-type defaults, so maxArmor here is the unreduced base, not
        // the value already lowered on the target's component.
        BattleManager.Instance.GetEntityLocalDataByType<EntityHealthLocalData>(eBase.type, localData);
        EntityHealth healthComponent = eBase.gameObject.GetComponent<EntityHealth> ();
        if (healthComponent == null) { 
            Debug.LogWarning ("No Health component for the target that was attacked...");
            return;}

        // On a target switch the old target gets its saved base armor back, so its armor does not
        // stay lowered.
        if (lastHealth != null && lastHealth != healthComponent)
        {
            lastHealth.localData.maxArmor = lastBaseArmor;
        }
        lastHealth = healthComponent;
        lastBaseArmor = localData.maxArmor;

            
       if( eBase.aggroTarget != eAggro.MyEntity)
       {
            // Always computed from the base, so the reduction never stacks across frames; a base
            // of 5 with negativeArmor 8 gives -3, clamped to 0.
            healthComponent.localData.maxArmor = localData.maxArmor - negativeArmor;
            if (healthComponent.localData.maxArmor < 0)
            {
                healthComponent.localData.maxArmor = 0;
            }
       }
       else
       {
			healthComponent.localData.maxArmor = localData.maxArmor;
        }
    }
}
