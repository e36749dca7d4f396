/*
 * Answers lookups over the ability table that TextStaticDataLoader deserializes into data. Each
 * lookup scans linearly and returns the first match or null, and Load must have filled data first.
 */
using System;
using UnityEngine;

[Serializable]
public class AbilityDataProvider : TextStaticDataLoader<AbilityInformation[]>
{
    public AbilityInformation[] GetAllAbilities()
    {
        // The array is new but holds the same AbilityInformation objects, so reordering it leaves
        // data alone while editing an element does not.
        var returnData = new AbilityInformation[data.Length];
        for(int i = 0; i < data.Length; ++i)
            returnData[i] = data[i];

        return returnData;
    }

    public int GetAbilityCost(EntityType type, int level)
    {
        var abilityInfo = GetAbilityByType(type);
        // Looks up level + 1, so passing 2 returns the cost stored for level 3.
        ++level;

        if(abilityInfo != null)
        {
            var abilityData = GetAbilityData(abilityInfo.abilityName, level);

            if(abilityData != null)
                return abilityData.cost;
        }

        // -1 means no ability is tied to the unit type or it has no entry for that level.
        return -1;
    }

    public AbilityInformation GetAbilityByType(EntityType type)
    {
        foreach(var abilityInfo in data)
            if(abilityInfo.associatedUnit == type)
                return abilityInfo;

        return null;
    }

    public AbilityData GetAbilityData(string abilityName, int level)
    {
        foreach(var abilityInfo in data)
        {
            // Names match without regard to case; if several abilities share a name, each is
            // searched in turn until one has the level.
            if(Utils.EqualIgnoreCase(abilityInfo.abilityName, abilityName))
            {
                foreach(var abilityData in abilityInfo.abilities)
                    if(abilityData.level == level)
                        return abilityData;
            }
        }

        return null;
    }

    public AbilityInformation GetAbility(string abilityName)
    {
        foreach(var abilityInfo in data)
            if(Utils.EqualIgnoreCase(abilityInfo.abilityName, abilityName))
                return abilityInfo;

        return null;
    }
}

public class AbilityInformation
{
    public string abilityName;
    public int numLevels;
    public EntityType associatedUnit;
    public AbilityData[] abilities;
}

public class AbilityData
{
    public int level;
    public float occurenceThreshold;
    public string altnernateBullet;
    public float targetRadius;
    public float power;
    public float maxIncrease;
    public float damageRate;
    public bool AOEIsFalloff;
    public int cost;
    public int timeToCompleteUpgrade;
}
