/*
 * Serves unit upgrade data loaded from text. Load has the base loader fill data, then maps each
 * base unit type to the enum values that follow it, one per unit level. Container lookups scan
 * data linearly by base type, while level-to-type queries use the map. Unknown types give -1, null
 * or EntityType.None. The upgrade item builders pair container or ability data with localized
 * names and return an instance already in TimedUpgradePool when one has the same id. Load must run
 * before any query.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UpgradeDataProvider : TextStaticDataLoader<UpgradeInformationContainer[]>  
{
	private Dictionary<EntityType, List<EntityType>> unitUpgradeMap = new Dictionary<EntityType, List<EntityType>>();
	
	public UpgradeDataProvider()
	{		
	}
	
	public override void Load()
	{
		base.Load();
		foreach(UpgradeInformationContainer container in data)
		{
			List<EntityType> upgrades = new List<EntityType>();
			// A base value of 10 with 3 levels adds 11, 12 and 13, so each unit's level types must
			// sit consecutively in the enum right after its base type.
			for(int level = (int)container.unitType + 1; level <= (int)container.unitType + container.numUnitLevels; ++level)
			{
				upgrades.Add((EntityType)level);
			}
			// Dictionary.Add throws on a repeated unitType, including a second Load on the same
			// instance, since the map is never cleared.
			unitUpgradeMap.Add(container.unitType, upgrades);
		}
	}

	public int GetMaxUnitLevel(EntityType type)
	{
		UpgradeInformationContainer container = GetUpgradeInformationContainer(type);
		if(container != null)
		{
			return container.numUnitLevels;
		}
		else
		{
			return -1;
		}
	}
	
	public int GetMaxAbilityLevel(EntityType type)
	{
		UpgradeInformationContainer container = GetUpgradeInformationContainer(type);
		if(container != null)
		{
			return container.numAbilityLevels;
		}
		else
		{
			return -1;
		}
	}
	
	public EntityType GetBaseType(EntityType type)
	{
		// Types in the map, and the listed buildings and units, count as their own base even
		// without a map entry.
		if(unitUpgradeMap.ContainsKey(type) ||
		   type == EntityType.HumanCastle ||
		   type == EntityType.HumanCatapultTower ||
		   type == EntityType.HumanCannonTower ||
		   type == EntityType.HumanCastleCannon ||
		   type == EntityType.HumanFletcherTower ||
		   type == EntityType.HumanArcherTower ||
		   type == EntityType.HumanMageTower ||
		   type == EntityType.HumanBallistaTower ||
		   type == EntityType.HumanMusketeer ||
		   type == EntityType.HumanMaurader)
		{
			return type;
		}
		
		// Otherwise the type is looked up as a level entry, and the first base whose list holds it
		// is returned.
		foreach(var pair in unitUpgradeMap)
		{
			foreach(var upgradeType in pair.Value)
			{
				if (upgradeType == type)
				{
					return pair.Key;
				}
			}
		}
		
		return EntityType.None;
	}
	
	public EntityType[] GetUpgradeTypes(EntityType type)
	{
		List<EntityType> upgradeTypes = new List<EntityType>();
		
		if(unitUpgradeMap.TryGetValue(type, out upgradeTypes))
		{
            return upgradeTypes.ToArray();
		}
		else
		{
			Debug.LogError("No units of type " + type);
		}
		return null;
	}
	
	public EntityType GetUpgradeType(EntityType type, int level)
	{
		// Level 1 maps to index 0, so level 2 gives base plus 2. Level 0 logs and is treated as
		// level 1, and a level past the list logs and returns None.
		level = level - 1;
		if( level < 0)
		{
			Debug.LogError("No units of level 0");
			level = 0;
		}
		
		var types = GetUpgradeTypes(type);
		if (types != null)
		{
            if (level < types.Length)
            {
                return types[level];
            }
            else
            {
                Debug.LogError("Unit level does not exist for " + type);
            }
		}
		
		return EntityType.None;
	}
	
	public EntityType GetMaxUpgrade(EntityType type)
	{

		EntityType[] entityTypes = GetUpgradeTypes (type);
		if (entityTypes != null) 
		{
			UpgradeInformationContainer container = GetUpgradeInformationContainer (type);
			// The list holds numUnitLevels entries, so this is the last one.
			return entityTypes [container.numUnitLevels - 1];
		}
		return EntityType.None;
	}

	public EntityType GetMinUpgrade(EntityType type)
    {

        EntityType[] entityTypes = GetUpgradeTypes(type);
        if (entityTypes != null)
        {
            return entityTypes[0];
        }
        return EntityType.None;
    }


	public UpgradeInformationContainer[] GetAllUpgradeData()
	{
		// Copies the element references into a new array; reordering it leaves data alone, but the
		// containers are shared.
		UpgradeInformationContainer[] retArr = new UpgradeInformationContainer[data.Length];

		for (int i = 0; i < retArr.Length;i++)
		{
			retArr[i] = data[i];
		}

		return retArr;
	}


	public int GetCostOfLevelUpgrade(EntityType type, int levelNum)
	{ //type = target entity base type
        
		UpgradeInformationContainer container = GetUpgradeInformationContainer(type);
		levelNum = levelNum-2; // adjusts for the base level being 1, cost lookup being zero index, and targeting the previous level to get cost

		if (container != null) 
		{
			// Example: levelNum 3 becomes index 1, the 2-to-3 cost; levelNum 1 becomes -1 and
			// returns -1.
			if (levelNum < container.numUnitLevels && levelNum >= 0)
			{
				return container.levelCosts[levelNum]; // Level Upgrade Cost
			}
		}
		return -1;
		

	}

	//This will take a base entity type and create a timed upgrade item for the next unit upgrade.
	//This item will contain the cost, duration, and related upgrade info.
	//If the item already exists in the upgrade database, return that instance instead.
	public TimedUpgradeUnit GetUpgradeItem(EntityType baseEntityType, int CurrentLevel)
	{
		UpgradeInformationContainer container = GetUpgradeInformationContainer(baseEntityType);
		if (container != null) 
		{
			if(CurrentLevel < container.numUnitLevels)
			{
				// Example: at CurrentLevel 2 of 3 this builds level 3 from levelCosts[1] and
				// levelDurations[1]; at CurrentLevel 3 it returns null.
				int nextLevel = CurrentLevel+1;
				string itemName = Localization.Get(baseEntityType.ToString()) + " " + Localization.Get("Unit") + " " + nextLevel.ToString();
				var upgradeItem = new TimedUpgradeUnit(container.levelCosts[CurrentLevel-1], itemName, container.levelDurations[CurrentLevel-1], baseEntityType, nextLevel);
				// A freshly built item is returned without being added to the pool.
				var item = TimedUpgradePool.GetItemById(upgradeItem.GetUniqueId()) as TimedUpgradeUnit;
				if (item != null)
				{
					return item;
				}
				else
				{
					return upgradeItem;
				}
			}
		}
		return null;
	}

	public TimedUpgradeUnitAbility GetUpgradeUnitAbility(EntityType baseEntityType)
	{
		AbilityInformation info = DataProvider.Instance.AbilityData.GetAbilityByType(baseEntityType);
		if (info == null) {
			return null;
		}

		int currentAbilityLevel = PlayerDataManager.Instance.UpgradeProgress.GetCurrentAbilityLevel(baseEntityType);
		
		// abilities is indexed by the current level, so level 0 reads abilities[0] for level 1;
		// once numLevels is reached there is nothing to offer.
		if (currentAbilityLevel >= info.numLevels) {
			return null;
		}

		AbilityData possibleLevelInfo = info.abilities [currentAbilityLevel];
		
		var nextLevel = currentAbilityLevel + 1;
		string name = Localization.Get(baseEntityType.ToString()) + " " + Localization.Get("Ability") + " " + nextLevel.ToString ();
		var upgradeItem = new TimedUpgradeUnitAbility (possibleLevelInfo.cost, name, possibleLevelInfo.timeToCompleteUpgrade, baseEntityType, nextLevel);
		var item = TimedUpgradePool.GetItemById (upgradeItem.GetUniqueId ()) as TimedUpgradeUnitAbility;
		if (item != null) {
			return item;
		} else
		{
			return upgradeItem;
		}
	}

	private UpgradeInformationContainer GetUpgradeInformationContainer(EntityType type)
	{
		// First container with a matching unitType wins; null when none match.
		foreach(var container in data)
		{
			if (container.unitType == type)
				return container;
		}
		return null;
	}
}

/// <summary>
/// One loaded entry per base unit type; the cost and duration arrays are indexed by upgrade step.
/// </summary>
public class UpgradeInformationContainer
{
	public EntityType unitType;
	public string abilityName;
	public int numUnitLevels;
	public int[] levelCosts; //index 0 is level  1-> 2
	public int[] levelDurations; //index 0 is level  1-> 2
	public int numAbilityLevels;
};

public class UpgradeProgressionInformation
{
	public EntityType unitType;
	public string abilityName;
	
	public EntityType currentUpgradeEntity;
	public int currentNumericalUnitLevel;
	
	public int currentAbilityLevel;
};
