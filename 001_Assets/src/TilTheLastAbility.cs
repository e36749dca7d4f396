/*
 * Sets this unit's additional attack power when castle 0's health, as a fraction of its max
 * health, is at or below the threshold. Both values come from BattleManager.
 */
using UnityEngine;

class TilTheLastAbility : AbilityBase {

    float powerIncrease;
    EntityAttack eAttack;
    float maxHealth = 0;
    float healthThreshold;

    public override void SetAbilityData(AbilityData data)
    {
        powerIncrease = data.power;
        healthThreshold = data.occurenceThreshold;
    }

    public void Awake()
    {
        eAttack = gameObject.GetComponent<EntityAttack>();
        if(BattleManager.Exists)
        {
            maxHealth = BattleManager.Instance.GetCastleMaxHealth(0);
        }
    }

    public void Update()
    {
        if (!BattleManager.Exists) { return; }
        // Retried every frame because Awake may have run without a battle manager or got a zero
        // max.
        if (maxHealth <= 0)
        {
            maxHealth = BattleManager.Instance.GetCastleMaxHealth(0);
        }
        float currentHealthPcnt = BattleManager.Instance.GetCastleCurrentHealth(0) / maxHealth;
        if (eAttack == null) { return; }
        // Example: 30 current of 100 max gives 0.3, which meets a threshold of 0.3.
        if (currentHealthPcnt <= healthThreshold)
        {
            eAttack.additionalAttackPower = powerIncrease;
        }
    }
}
