using UnityEngine;

public class UnitUpgradeSuggestion : MonoBehaviour 
{
	public void OnClick ()
	{
		//Look for a single player unit that is suggested to upgrade and is able to be upgraded, then go to that unit's upgrade screen
		EntityType mostDamagedType = EntityType.Entity; //Default to not a valid type
		EntityType[] entityTypes = PlayerDataManager.Instance.UpgradeProgress.GetPlayerEntities();
		const int MaxUpgradeLevel = 10;
		// Starting at the cap lets only levels below it win; the strict comparison keeps the first
		// of several equally low units.
		int mostDamagedLevel = MaxUpgradeLevel;
		
		foreach (EntityType entityType in entityTypes)
		{	int damage = PlayerDataManager.Instance.UpgradeProgress.GetCurrentNumericalUnitLevel(entityType);
			
			TimedUpgradeItem upgradeItem = DataProvider.Instance.UpgradeData.GetUpgradeItem(entityType, damage);
			upgradeItem = TimedUpgradePool.GetItemById(upgradeItem.GetUniqueId());
			
			//Keep the lowest level unit that is below the max level and has no catalog item
			if (damage < mostDamagedLevel && damage < MaxUpgradeLevel && upgradeItem == null)
			{	mostDamagedType = entityType;
				mostDamagedLevel = damage;
			}
		}

		// EntityType.Entity still set means no unit qualified, so the tower upgrade screen opens
		// instead.
		if (mostDamagedType != EntityType.Entity)
		{	UnitCardData unitData = PlayerDataManager.Instance.UpgradeProgress.GetPlayerUnit(mostDamagedType);
			StateMachineManager.Instance.EnterState(Const.S_UnitUpgradeScreen, unitData);
		}
		else
		{	StateMachineManager.Instance.EnterState(Const.S_TowerUpgradeScreen);
		}
	}
}
