/*
 * Scales this unit's armor with the number of teammates on its current rail. Awake reads the base
 * armor for the player's current pikeman level. Update then applies only the change in count since
 * the previous frame and clamps the result between that base and the base plus maxAddedArmor.
 */
using UnityEngine;

class FrontLineAbility : AbilityBase {

    EntityHealth eHealth;
    EntityMovement eMovement;
    float initialMaxArmor;
    float maxAddedArmor;
    float armorIncrementer;
    int lastCount = 0;
    EntityType type;

    public override void SetAbilityData(AbilityData data)
    {
        maxAddedArmor = data.maxIncrease;
        armorIncrementer = data.power;
    }

    public void Awake()
    {
        eHealth = gameObject.GetComponent<EntityHealth>();
        eMovement = gameObject.GetComponent<EntityMovement>();
        if(PlayerDataManager.Exists)
        {
            // If PlayerDataManager is missing, type keeps its default enum value for both the
            // armor lookup and the rail count.
            type = PlayerDataManager.Instance.UpgradeProgress.GetCurrentUnitLevel(EntityType.HumanPikeman);
        }

        EntityHealthLocalData data = new EntityHealthLocalData();
        BattleManager.Instance.GetEntityLocalDataByType<EntityHealthLocalData>(type, data);
        initialMaxArmor = data.maxArmor;
    }

	public void Update()
	{
        if (eHealth == null) { return; }
        EntityRail currentRail = RailManager.Instance.GetRailFromId(eMovement.GetEntityCurrentRail());
        int count = currentRail.TeamUnitsOnRailExcludingType(0, type);
        if (count == lastCount) { return; }
        // Adds armorIncrementer for each unit gained since the last count. Example: base 2,
        // incrementer 1, max added 3; the count going from 0 to 5 gives 7, clamped to 5. Dropping
        // from 5 to 4 then gives 4.
        eHealth.localData.maxArmor = eHealth.localData.maxArmor + (armorIncrementer * (count - lastCount));
        eHealth.localData.maxArmor = Mathf.Clamp(eHealth.localData.maxArmor ,initialMaxArmor, (initialMaxArmor + maxAddedArmor));

        // Stored only after a change, so the next delta is measured against the count last
        // applied.
        lastCount = count;
	}
}
