using UnityEngine;

class BerserkAbility : AbilityBase {

	private EntityHealth eHealth;
	private EntityAttack eAttack;
	private float powerIncrease;
	private float healthThreshold;

	public override void SetAbilityData (AbilityData data)
	{
        healthThreshold = data.occurenceThreshold;
        powerIncrease = data.power;
	}

	public void Awake()
	{
        eHealth = gameObject.GetComponent<EntityHealth>();
        eAttack = gameObject.GetComponent<EntityAttack>();
	}
    // Update is called once per frame
    public void Update()
    {
        if (eHealth == null || eAttack == null) { return;  }

        // Fraction of max health, e.g. 30 of 100 gives 0.3, compared against healthThreshold.
        float currentHealthPcnt = eHealth.currHealth / eHealth.MaxHealth;
        if (currentHealthPcnt > healthThreshold) { return; } // not a failure because current health % is still above threshold

        // Assigned rather than added, so repeating this every frame does not stack.
        eAttack.additionalAttackPower = powerIncrease;
    }
}
