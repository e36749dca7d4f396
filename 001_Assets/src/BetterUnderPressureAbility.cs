/*
 * Gives the castle a chance to refund gold: Awake subscribes ReturnManaOnDamage to the castle's
 * healthAbilityAction, and each call rolls against chanceToReturn and on success broadcasts a gold
 * change through the command controller.
 */
using UnityEngine;

class BetterUnderPressureAbility : AbilityBase {

	private EntityCastle myCastle;
	public float chanceToReturn;
	public int manaToRestore;
	
	public override void SetAbilityData (AbilityData data)
	{
        chanceToReturn = data.occurenceThreshold;
        // The cast truncates, so a power of 2.9 restores 2.
        manaToRestore = (int) data.power;
	}

	public void Awake()
	{
        myCastle = gameObject.GetComponent<EntityCastle>();
        myCastle.healthAbilityAction += ReturnManaOnDamage;
	}

    public void ReturnManaOnDamage()
    {
        float roll = UnityEngine.Random.Range(0f, 1f);
        if (roll <= chanceToReturn)
        {
            if (CommandController.Exists)
            {
                CommandController.Instance.BroadcastCommand(new CommandChangePlayerGold(0, manaToRestore, 0));
            }
        }
    }
}
