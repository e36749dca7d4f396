/*
 * Tracks upgrades that finish at a fixed UTC second, stores the pending ones, and defines the data
 * records used by the unit card and upgrade screens. Each TimedUpgradeItem fixes its start and end
 * times when it is built, and all of its progress, time-left and gem-cost figures come from
 * comparing the current Unix time with those two values. TimedUpgradePool is a lazily created
 * singleton that keys items by GetUniqueId. It rewrites the whole XML-serialized list to
 * CompressedDataCache after each add or remove. The two subclasses unlock a unit level or an
 * ability level, build their views from prefabs and open the unit upgrade screen with the unlock
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

/// <summary>
/// The XmlInclude attributes let the XmlSerializer used for List&lt;TimedUpgradeItem&gt; write and
/// read the concrete subclasses behind the abstract base.
/// </summary>
[Serializable]
[XmlInclude(typeof(TimedUpgradeUnit))]
[XmlInclude(typeof(TimedUpgradeUnitAbility))]
public abstract class TimedUpgradeItem
{
    protected const float GemsPerHour = 5f;
    public State UpgradeState;      
    public string Description;
    public int GoldCost;   
    public long StartTime; 
    public long EndTime;
    public int Duration;

    /// <summary>
    /// Duration is in seconds, so an item built at Unix time 1000 with duration 600 gets EndTime
    /// 1600.
    /// </summary>
    public TimedUpgradeItem(int Gold, string desc,int duration)
    {
        GoldCost = Gold;
        Description = desc;
        StartTime = GetWorldTime();
        EndTime = StartTime + duration;
        Duration = duration;
    }

    public enum State
    {
        Uninitiated,
        Upgrading,
        Complete,
        None,
        /// <summary>
        /// Waiting shares the numeric value 0 with Uninitiated, so the two names compare equal.
        /// </summary>
        Waiting = Uninitiated,
    }

    public string GetDescription()
    { return Description; }

    /// <summary>
    /// Completion depends only on the clock against EndTime, not on UpgradeState.
    /// </summary>
    public bool IsComplete()
    { return GetWorldTime() >= EndTime;  }

    public string GetTimeLeft()
    {
        long curr = GetWorldTime();
        // The result turns negative once EndTime has passed.
        int timeRemaining = (int) (EndTime - curr);
        return Utils.GetTimeLeft(timeRemaining);
    }

    /// <summary>
    /// Returns 1 at or after EndTime and 0 before StartTime. Otherwise it returns the elapsed
    /// fraction, with a floor of 0.001 so a started item never shows as empty. For example,
    /// Duration 100 with 30 seconds left gives 0.7. A zero Duration makes EndTime equal StartTime,
    /// so one of the first two checks returns before the division.
    /// </summary>
    public float GetPercentageComplete()
    {
        long curr = GetWorldTime();
        if (curr >= EndTime)
            return 1f;
        if (curr < StartTime)
        {
            return 0f;
        }

        long currDuration = EndTime - curr;
        float percentage = Mathf.Clamp01(1f - (float)currDuration / (float)Duration);
        if (percentage < 0.001f)
            percentage = 0.001f;
        return percentage;
    }

    public string GetTotalTime()
    {
        return Utils.GetTimeLeft(Duration);
    }

    /// <summary>
    /// This comes from the stored times rather than the Duration field, and the two agree for items
    /// built by the constructor.
    /// </summary>
    public long GetDuration()
    {
        return EndTime - StartTime;
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, with the fraction truncated.
    /// </summary>
    private long GetWorldTime()
    {
        DateTime now = DateTime.UtcNow;
        TimeSpan span = (now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0)));
        return (long)span.TotalSeconds;
    }

    public int GetGoldCost()
    {
        return GoldCost;
    }

    public virtual int GemCost()
    {
        // The factor 1/720 charges one gem per 720 seconds of the remaining share. A 3600 s
        // upgrade that is 25% done costs 5 × 0.75 = 3.75, which rounds to 4. A finished item
        // computes 0 and is raised to 1.
        int rtn = Mathf.RoundToInt(GetDuration() * (1f / 720f) * (1-GetPercentageComplete()));
        if (rtn <= 0)
            rtn = 1;
        return rtn;
    }

    public abstract void ShowItem(object upgradeResult = null);
    public abstract object OnUpgrade();

    public abstract GameObject GetView(GameObject parent);
    public abstract string GetUniqueId();
    public abstract void GetThumbView(UISprite sprite);
}

class TimedUpgradePool
{
    private const string persistentDataKey = "TimedUpgradeItems";

    private static TimedUpgradePool instance;
    private Dictionary<string, TimedUpgradeItem> pendingUpgrades = new Dictionary<string, TimedUpgradeItem>();

    public TimedUpgradePool()
    {
    }

    /// <summary>
    /// The first access creates the pool and loads the saved items once, and later calls reuse that
    /// instance.
    /// </summary>
    private static TimedUpgradePool GetInstance()
    {
        if (instance == null)
        {
            instance = new TimedUpgradePool();
            instance.Load();
        }

        return instance;
    }

    /// <summary>
    /// Returns a new list sorted by ascending duration, so changing it does not alter the pool.
    /// </summary>
    public static List<TimedUpgradeItem> GetItems()
    {
        List<TimedUpgradeItem> rtn = GetInstance().pendingUpgrades.Values.ToList();
        rtn.Sort(ItemSort);
        return rtn;
    }
    public static TimedUpgradeItem GetItemById(string Id)
    {
        TimedUpgradeItem rtn;
        GetInstance().pendingUpgrades.TryGetValue(Id, out rtn);
        return rtn;
    }

    public static void AddItem(TimedUpgradeItem item)
    {
        // Dictionary.Add throws on an id that is already present, so the same unit and level can't
        // be queued twice, and Save is skipped in that case.
        GetInstance().pendingUpgrades.Add(item.GetUniqueId(), item);
        GetInstance().Save();
    }

    public static void Remove(TimedUpgradeItem item)
    {
        // Removing an id that is not stored changes nothing but still saves.
        GetInstance().pendingUpgrades.Remove(item.GetUniqueId());
        GetInstance().Save();
    }

    private void Save()
    {
        // Serializes through GetItems, so the stored list is in duration order.
        List<TimedUpgradeItem> items = GetItems();
        XmlSerializer serializer = new XmlSerializer(items.GetType());
        StringWriter writer = new StringWriter();
        serializer.Serialize(writer, items);
        string s = writer.ToString();
        CompressedDataCache.SetData(persistentDataKey, s);
    }

    private void Load()
    {
        // With no saved data, the pool starts empty.
        if (!CompressedDataCache.HasDomain(persistentDataKey))
            return;

        string contents = CompressedDataCache.GetData(persistentDataKey);

        List<TimedUpgradeItem> items = new List<TimedUpgradeItem>();
        XmlSerializer serializer = new XmlSerializer(items.GetType());
        StringReader reader = new StringReader(contents);
        // If deserialization throws, the dictionary stays as it was. A repeated id in the saved
        // list stops filling the dictionary at that entry.
        try
        {
            items = (List<TimedUpgradeItem>)serializer.Deserialize(reader);
            pendingUpgrades = new Dictionary<string, TimedUpgradeItem>();

            for (int i = 0; i < items.Count; i++)
            {
                TimedUpgradeItem item = items[i];
                pendingUpgrades.Add(item.GetUniqueId(), item);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// List.Sort is not stable, so items with equal durations may come out in any order.
    /// </summary>
    private static int ItemSort(TimedUpgradeItem a, TimedUpgradeItem b)
    {
        return a.GetDuration().CompareTo(b.GetDuration());
    }

}

[Serializable]
public class TimedUpgradeUnit : TimedUpgradeItem
{
    private static string prefabResource = "Prefabs/Objects/TimedUpgradeItemView";
    public EntityType unitType;
    public int level;

    public TimedUpgradeUnit(int gold, string desc, int duration, EntityType unit,int newlevel) : 
            base(gold, desc, duration)
    {
        unitType = unit;
        level = newlevel;
    }

    /// <summary>
    /// XmlSerializer needs this constructor. The base call stamps the current time, and
    /// deserialization then overwrites StartTime and EndTime with the saved values.
    /// </summary>
    public TimedUpgradeUnit() : base(0,null,0)
    { }

    public override object OnUpgrade()
    {
        UpgradeProgressionInformation unlockResult = PlayerDataManager.Instance.UpgradeProgress.UnlockNextLevel(unitType);
        return unlockResult;
    }

    public override string GetUniqueId()
    {
        // The prefix differs from the ability id's prefix, so unit and ability upgrades of the
        // same type and level get separate keys.
        return "TimedUpgradeUnit" + unitType.ToString() + "_" + level.ToString();
    }

    public override GameObject GetView(GameObject parent)
    {
        GameObject current = Resources.Load(prefabResource) as GameObject;
        GameObject obj = NGUITools.AddChild(parent, current);
        TimedUpgradeUnitView view = obj.GetComponent<TimedUpgradeUnitView>();
        if (view != null)
        {
            // Enum arithmetic offsets unitType by level − 1, so a level 1 upgrade reads the entry
            // of unitType itself.
            string icon = PersistentDataManager.Instance.GetEntityEntry(unitType+(level-1), "IconName");
            view.unitPortrait.mainTexture = (Texture)Resources.Load("Images/OrthoBlobs62Deg/" + icon);
            view.Level.text = level.ToString();
        }

        return obj;
    }

    public override void GetThumbView(UISprite sprite)
    {
        if (sprite != null)
        {
            sprite.spriteName = PersistentDataManager.Instance.GetEntityEntry(unitType + (level-1),"UnlockSprite");
        }
    }

    public override void ShowItem(object upgradeResult = null)
    {
        UnitCardData cardData = PlayerDataManager.Instance.UpgradeProgress.GetPlayerUnit(unitType);
        // The OnUpgrade result travels to the upgrade screen inside the card data.
        cardData.result = upgradeResult;

        StateMachineManager.Instance.EnterState(Const.S_UnitUpgradeScreen, cardData);
    }
}

[Serializable]
public class TimedUpgradeUnitAbility : TimedUpgradeItem
{
    private static string prefabResource = "Prefabs/Objects/TimedUpgradeAbilityView";
    public EntityType unitType;
    public int abilityLevel;
    public class Result
    {
        public int level = 0;
    }
    public TimedUpgradeUnitAbility(int gold, string desc, int duration, EntityType unit,int newlevel) : 
        base(gold, desc, duration)
    {
        unitType = unit;
        abilityLevel = newlevel;
    }
    public TimedUpgradeUnitAbility() : base(0,null,0)
    { }

    public override object OnUpgrade()
    {
        PlayerDataManager.Instance.UpgradeProgress.UnlockNextAbilityLevel(unitType);
        Result result = new Result();
        // The reported level is one below abilityLevel.
        result.level = abilityLevel - 1;
        return result;
    }

    public override string GetUniqueId()
    {

        return "TimedUpgradeAbility_" + unitType.ToString() + "_" + abilityLevel.ToString();
    }

    public override GameObject GetView(GameObject parent)
    {
        GameObject current = Resources.Load(prefabResource) as GameObject;

        GameObject obj = NGUITools.AddChild(parent, current);
        TimedUpgradeAbilityView view = obj.GetComponent<TimedUpgradeAbilityView>();
        if (view != null)
        {
            // Unlike unit upgrades, the lookup uses the unit type without any level offset. A null
            // icon leaves the prefab's own sprite in place.
            string icon = PersistentDataManager.Instance.GetEntityEntry(unitType, "UnlockSprite");
            if (icon != null)
                view.abilitySprite.spriteName = icon;
            view.Level.text = abilityLevel.ToString();
        }

        return obj;
    }

    public override void GetThumbView(UISprite sprite)
    {
        if (sprite != null)
        {
            sprite.spriteName = PersistentDataManager.Instance.GetEntityEntry(unitType, "UnlockSprite");
        }
    }

    public override void ShowItem(object upgradeResult = null)
    {
        UnitCardData cardData = PlayerDataManager.Instance.UpgradeProgress.GetPlayerUnit(unitType);
        cardData.result = upgradeResult;

        StateMachineManager.Instance.EnterState(Const.S_UnitUpgradeScreen, cardData);
    }
}

[Serializable]
public class UnitCardData : SelectCardData
{
    public EntityType baseEntityType;
    public EntityType upgradeEntityType;
	public DamageType damageType;
    public string iconSpawnSpriteName;
    public string portraitTexture;
    public int Level = 1;
    public int cost;
    public float relativeHeightScale;
    /// <summary>
    /// Holds whatever object the upgrade produced, set just before the unit upgrade screen opens.
    /// </summary>
    public object result = null;
}

public class EquipSlotInfo
{
    public int maxPaidSlots;
    public int maxFreeSlots;
    public int maxUnitSlots;
    public int startingUnitSlots;
    public int startingPaidSaviorSlots;
    public int startingFreeSaviorSlots;
    public int playerUnlockFreeFreeSlot;
    public int playerUnlockFreePaidSlot;
    public int playerUnlockFreeUnitSlot;
}

[Serializable]
public class SpellCardData
{
    public SaviorType saviorType;
    public SlotType costType;
    public string saviorSpriteName;
    public int deploymentCost;
}

[Serializable]
public class EntityUpgradeInfo
{
    public float maxHealth;
    public float maxArmor;
    public float bulletPower;
    public float timeBetweenAttacks;
    public Vector2 attackRange;
    public float castleDamage;
}

public class UpgradeStatTypeDifference
{
    public UnitStatType statType;
    public float differencePercent;
    public UpgradeStatTypeDifference(UnitStatType type, float oldValue, float newValue)
    { statType = type;
        // The change is taken as a percentage of the new value and rounded up. Old 80 and new 100
        // give 20, while old 100 and new 80 give −25. A new value of 0 gives an infinite or NaN
        // float rather than an exception.
        differencePercent = Mathf.Ceil((newValue - oldValue)/newValue * 100f);
    }
}
