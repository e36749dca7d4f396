/*
 * Tracks a player's lasting progress: which entities and saviors are unlocked, which are equipped
 * in the unit, free savior and premium savior slots, and each unit's upgrade and ability levels,
 * which are held in data. Start either loads saved state or, when loading fails and a DataProvider
 * exists, builds a fresh state in Setup. It then registers handlers for spawn, stage-complete and
 * level-up commands, and OnDestroy removes them again. Methods that change state write to the
 * serialized fields and call Save. Lookups go through GetUnitProgress, which maps any upgrade
 * entity to its base type before searching data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Coherent.UI.Binding;
using Triggers;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[Serializable]
public class UpgradeProgress : PlayerDataControllerBase
{
    /// <summary>
    /// One progression record per upgrade entry from DataProvider, built in Setup at level 1.
    /// GetUnitProgress searches it linearly by base unit type, and callers change the returned
    /// record in place before saving.
    /// </summary>
    [SerializeField]
    public UpgradeProgressionInformation[] data;
    
    /// <summary>
    /// Entities the player has unlocked. Setup starts it with the entities unlocked at level 0, and
    /// AddNewEntities grows it without duplicates.
    /// </summary>
    [SerializeField]
    public EntityType[] availableEntities;

    /// <summary>
    /// Equipped unit per slot. Its length grows with UnitSlots through ExpandUnitSlots, and
    /// EntityType.None marks an empty slot, which GetChosenUnits skips by default.
    /// </summary>
    [SerializeField]
    public EntityType[] chosenUnits;

    [SerializeField]
    public SaviorType[] availableSaviors;

    [SerializeField]
    public SaviorType[] chosenSaviors;

    /// <summary>
    /// Equipped premium savior per slot. ExpandPaidSaviorSlots grows it together with
    /// PremiumSaviotSlots, and a new slot starts as SaviorType.None.
    /// </summary>
    [SerializeField]
    public SaviorType[] chosenPremiumSaviors;

    [SerializeField]
    public int UnitSlots;

    [SerializeField]
    public int SaviorSlots;
    
    /// <summary>
    /// Count of premium savior slots. Setup sets it to the starting value, and each
    /// ExpandPaidSaviorSlots call raises it by one.
    /// </summary>
    [SerializeField]
    public int PremiumSaviotSlots;
    
    /// <summary>
    /// Index of the most recently unlocked slot, read together with NewlyUnlockedSlotType.
    /// ResetNewlyUnlockedSlot sets it to -1 with type None to mean that no unlock is pending.
    /// </summary>
    [SerializeField]
    public int NewlyUnlockedSlot;
    
    [SerializeField]
    public SlotType NewlyUnlockedSlotType;

    [NoSerialize]
    private EntityType[] allUnlockableEntities;
    
    [NoSerialize]
    public EntityType[] UnlockableEntities
    {
        // Fetched from PersistentDataManager on first read. Later reads return the same cached
        // array without fetching again.
        get { return allUnlockableEntities ?? (allUnlockableEntities = PersistentDataManager.Instance.GetAllUnlockableEntities(true, true, true)); }
    }

    /// <summary>
    /// Set by UnlockEntity so the unit-unlock state is entered at most once per instance. It is not
    /// serialized, and nothing in this class sets it back to false.
    /// </summary>
    [NoSerialize]
    public bool launchedEnemyScreen;

    /// <summary>
    /// Entities unlocked since the last ClearNewlyUnlockedItems call. The list is not serialized,
    /// so it starts empty on each load.
    /// </summary>
    [NoSerialize]
    public List<EntityType> newlyUnlockedEntities = new List<EntityType>();

    [NoSerialize] 
    public List<SaviorType> newlyUnlockedSaviors = new List<SaviorType>();

    #region DataProviderCreatedOrExisted
    /// <summary>
    /// These three caches call the same two PersistentDataManager queries with different flag
    /// combinations, and each is fetched once on first access.
    /// </summary>
    [NoSerialize]
    private EntityType[] allUnlockableUnits;
    [NoSerialize]
    public EntityType[] UnlockableUnits
    {
        get { return allUnlockableUnits ?? (allUnlockableUnits = PersistentDataManager.Instance.GetAllUnlockableEntities(true,false,false)); }
    }
    [NoSerialize]
    private SaviorType[] allUnlockableFreeSaviors;
    [NoSerialize]
    public SaviorType[] UnlockableFreeSaviors
    {
        get { return allUnlockableFreeSaviors ?? (allUnlockableFreeSaviors = PersistentDataManager.Instance.GetAllUnlockableSaviors(true,false)); }
    }
    [NoSerialize]
    private SaviorType[] allUnlockablePremiumSaviors;
    [NoSerialize]
    public SaviorType[] UnlockablePremiumSaviors
    {
        get { return allUnlockablePremiumSaviors ?? (allUnlockablePremiumSaviors = PersistentDataManager.Instance.GetAllUnlockableSaviors(false,true)); }
    }
    #endregion

    #region unity
    /// <summary>
    /// Load is tried first. Setup runs only when Load returns false and a DataProvider exists,
    /// because Setup reads upgrade data from DataProvider. The command handlers are registered
    /// after that, so they act on loaded or freshly built state.
    /// </summary>
    public void Start()
    {
        if (!Load())
        {
            if(DataProvider.Exists)
                Setup();
        }

        if (CommandController.Exists)
        {
            CommandController.Instance.RegisterAction(CommandId.SpawnUnit, ProcessCommandSpawnEntity);
            CommandController.Instance.RegisterAction(CommandId.StageComplete, ProcessCommandStageComplete);
            CommandController.Instance.RegisterAction(CommandId.PlayerLevelUp, ProcessCommandPlayerLevelUp);
        }
    }

    /// <summary>
    /// Removes the same three method delegates that Start registered, as long as the
    /// CommandController still exists.
    /// </summary>
    public void OnDestroy()
    {
        if (CommandController.Exists)
        {
            CommandController.Instance.UnregisterAction(CommandId.SpawnUnit, ProcessCommandSpawnEntity);
            CommandController.Instance.UnregisterAction(CommandId.StageComplete, ProcessCommandStageComplete);
            CommandController.Instance.UnregisterAction(CommandId.PlayerLevelUp, ProcessCommandPlayerLevelUp);
        }
    }
    #endregion

    #region event handlers

    /// <summary>
    /// Commands of any other type are ignored. The new level is cast to int before it is compared
    /// with the slot-unlock levels.
    /// </summary>
    private void ProcessCommandPlayerLevelUp(Command cmd)
    {
        var c = cmd as CommandPlayerLevelUp;
        if (c == null)
            return;

        ProcessPlayerLevelUp((int)c.newLevel);
    }

    /// <summary>
    /// Compares the new level with the two unlock levels read from the equip-slot JSON. The two
    /// checks run independently, so if both match the same level, both slots expand and the unit
    /// slot ends up recorded as newly unlocked. The recorded slot numbers are fixed at 1 for the
    /// premium savior slot and 3 for the unit slot. Save runs even when neither level matches.
    /// </summary>
    private void ProcessPlayerLevelUp(int level)
    {
        var equipSlotInfo = GetEquipSlotInfo();
        if (equipSlotInfo == null)
            return;

        if (level == equipSlotInfo.playerUnlockFreePaidSlot)
        {
            NewlyUnlockedSlotType = SlotType.PremiumSavior;
            NewlyUnlockedSlot = 1;
            ExpandPaidSaviorSlots();
        }
        if (level == equipSlotInfo.playerUnlockFreeUnitSlot)
        {
            NewlyUnlockedSlotType = SlotType.Unit;
            NewlyUnlockedSlot = 3;
            ExpandUnitSlots();
        }

        Save();
    }

    /// <summary>
    /// Spawns of the melee tutorial elf are ignored. The ranged tutorial elf is handled as an
    /// ordinary ElfRanged spawn by player 1, so it passes the player-id check whatever id the
    /// command carries.
    /// </summary>
    private void ProcessCommandSpawnEntity(Command cmd)
    {
        var processed = cmd as CommandSpawnUnit;
        if(processed == null)
            return;

        var type = processed._unitToSpawn;
        var playerId = processed.PlayerId;
        int temp = playerId;

        if (type == EntityType.ElfMeleeTutorial)
            return;

        if (type == EntityType.ElfRangedTutorial)
        {
            temp = 1;
            type = EntityType.ElfRanged;
        }
        
        // Spawns outside a battle and spawns reported for player id 0 never lead to an unlock.
        if (!BattleManager.Exists || temp == 0)
            return;

        // If  we did not already unlock this entity then show us the entity select panel
        if (PlayerPrefs.GetInt(type.ToString(), 0) == 0)
        {
            UnlockEntity(type);
        }
    }

    /// <summary>
    /// Only level 0 is handled. The PlayerPrefs flags make each of its two unlocks happen once,
    /// across sessions.
    /// </summary>
    private void ProcessCommandStageComplete(Command cmd)
    {
        var processed = cmd as CommandStageComplete;
        if(processed == null)
            return;

        switch (processed.levelNumber)
        {
            case 0:
                // Stage 0 only queues HumanWizard in newlyUnlockedEntities and does not add it to
                // availableEntities here.
                if (processed.stageNumber == 0 && PlayerPrefs.GetInt("Greebo_Unlocked", 0) == 0)
                {
                    PlayerPrefs.SetInt("Greebo_Unlocked", 1);
                    newlyUnlockedEntities.Add(EntityType.HumanWizard);
                }
                // ExpandPaidSaviorSlots must run first so that slot 0 exists. SetPremiumSaviorSlot
                // returns without placing anything when the slot is out of range.
                if (processed.levelNumber == 0 && processed.stageNumber ==1 && PlayerPrefs.GetInt("SaviorSlot2_Unlocked", 0) == 0)
                {
                    PlayerPrefs.SetInt("SaviorSlot2_Unlocked", 1);
                    ExpandPaidSaviorSlots();
                    SetPremiumSaviorSlot(SaviorType.TrollTruck, 0);
                }

                break;
        }
    }
    #endregion


    #region API

    /// <summary>
    /// Copies the shared card data for t into data and, after 0.75 seconds on BattleManager, enters
    /// UnitUnlockState with it. Only the first call per instance schedules this. Later calls still
    /// fetch the data but show nothing.
    /// </summary>
    private void UnlockEntity(EntityType t)
    {
        UnitCardData data = new UnitCardData();
        PersistentDataManager.Instance.GetEntitySharedData(t, out data);

        data.baseEntityType = t;
        if (!launchedEnemyScreen)
        {
            launchedEnemyScreen = true;
            UnityExtensions.InvokeAsCoroutine(BattleManager.Instance,
                () => StateMachineManager.Instance.EnterState("UnitUnlockState", data, false, null, false), 0.75f);
        }
    }
    
    
    /// <summary>
    /// Copies the shared data of the unit's current upgrade entity, then overwrites the base type,
    /// level and upgrade type from the progress record. When no progress exists, a default
    /// UnitCardData is returned.
    /// </summary>
    public UnitCardData GetPlayerUnit(EntityType baseType)
    {
        var pCard = new UnitCardData();
        var progInfo = GetUnitProgress(baseType);
        if (progInfo != null)
        {
            PersistentDataManager.Instance.GetEntitySharedData(progInfo.currentUpgradeEntity, out pCard);
            pCard.baseEntityType = baseType;
            pCard.Level = progInfo.currentNumericalUnitLevel;

            pCard.upgradeEntityType = progInfo.currentUpgradeEntity;
        }

        return pCard;
    }

    /// <summary>
    /// Empties both newly-unlocked lists. Nothing here clears them automatically.
    /// </summary>
    public void ClearNewlyUnlockedItems()
    {
        newlyUnlockedSaviors.Clear();
        newlyUnlockedEntities.Clear();
    }

    public int GetNewlyUnlockedSlot()
    {
        return NewlyUnlockedSlot;
    }
    
    public SlotType GetNewlyUnlockedSlotType()
    {
        return NewlyUnlockedSlotType;
    }

    /// <summary>
    /// Records a pending slot unlock for the UI to read through the two getters above, and saves it
    /// at once.
    /// </summary>
    public void SetNewlyUnlockedSlot(SlotType type, int slotNum)
    {
        NewlyUnlockedSlot = slotNum;
        NewlyUnlockedSlotType = type;

        Save();
    }

    public void ResetNewlyUnlockedSlot()
    {
        NewlyUnlockedSlot = -1;
        NewlyUnlockedSlotType = SlotType.None;

        Save();
    }


    /// <summary>
    /// Parses the equip-slot text asset into a new EquipSlotInfo on every call. It returns null
    /// when PersistentDataManager is absent, and callers such as ProcessPlayerLevelUp then do
    /// nothing.
    /// </summary>
    public EquipSlotInfo GetEquipSlotInfo()
    {
        if (PersistentDataManager.Exists)
        {
            EquipSlotInfo info = new EquipSlotInfo();
            JsonUtility.FromJsonOverwrite(PersistentDataManager.Instance.textAssets.equipSlotText.text, info);
            return info;
        }

        return null;
    }

    /// <summary>
    /// Raises the slot count and replaces the array with one that is one element longer. Existing
    /// choices stay in their slots, and the new last slot is set to None. The method saves at once.
    /// </summary>
    public void ExpandPaidSaviorSlots()
    {
        PremiumSaviotSlots = PremiumSaviotSlots + 1;

        chosenPremiumSaviors = ExpandArray(chosenPremiumSaviors);
        chosenPremiumSaviors[chosenPremiumSaviors.Length - 1] = SaviorType.None;
        Save();
    }

    public void ExpandFreeSaviorSlots()
    {
        SaviorSlots = SaviorSlots + 1;

        chosenSaviors = ExpandArray(chosenSaviors);
        chosenSaviors[chosenSaviors.Length - 1] = SaviorType.None;
        Save();
    }

    public void ExpandUnitSlots()
    {
        UnitSlots = UnitSlots + 1;

        chosenUnits = ExpandArray(chosenUnits);
        chosenUnits[chosenUnits.Length - 1] = EntityType.None;
        Save();
    }

    /// <summary>
    /// Copies into a new array of length n + 1. Index n keeps default(T) until the caller sets it.
    /// Passing null throws when Length is read.
    /// </summary>
    private T[] ExpandArray<T>(T[] chosenSaviorss)
    {
        var expanded = new T[chosenSaviorss.Length + 1];
        for(int i =0; i < chosenSaviorss.Length; i++)
        {
            expanded[i] = chosenSaviorss[i];
        }
        return expanded;
    }

    // PLAYER STATE
    public EntityType[] GetPlayerEntities()
    {
        return availableEntities;
    }

    /// <summary>
    /// Keeps only the unlocked entities whose entity-type category entry is exactly "Unit".
    /// </summary>
    public EntityType[] GetPlayerUnlockedUnits()
    {
        List<EntityType> list = new List<EntityType>();
        for (int i = 0; i < availableEntities.Length; ++i)
        {
            EntityType entityType = availableEntities[i];
            string entityEntry =
                PersistentDataManager.Instance.GetEntityEntry(entityType,
                    PersistentDataManager.kCategoryEntityType);
            if (entityEntry == "Unit")
            {
                list.Add(entityType);
            }
        }
        return list.ToArray();
    }

    // PLAYER STATE
    public EntityType[] GetPlayerUnits()
    {
        List<EntityType> list = new List<EntityType>();
        for (int i = 0; i < UnlockableEntities.Length; ++i)
        {
            EntityType entityType = UnlockableEntities[i];
            string entityEntry =
                PersistentDataManager.Instance.GetEntityEntry(entityType,
                    PersistentDataManager.kCategoryEntityType);
            if (entityEntry == "Unit")
            {
                list.Add(entityType);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Keeps the unlocked entities whose category entry is "Tower" or "Castle". GetUnlockedTowers
    /// and GetUnlockedCastleEntities split these two categories apart.
    /// </summary>
    public EntityType[] GetPlayerUnlockedStationaryEntities()
    {
        List<EntityType> list = new List<EntityType>();
        for (int i = 0; i < availableEntities.Length; ++i)
        {
            EntityType entityType = availableEntities[i];
            string entityEntry =
                PersistentDataManager.Instance.GetEntityEntry(entityType, 
                    PersistentDataManager.kCategoryEntityType);
            if (entityEntry == "Tower" || entityEntry == "Castle")
            {
                list.Add(entityType);
            }
        }
        return list.ToArray();
    }

    // PLAYER STATE
    public EntityType[] GetPlayerStationaryEntities()
    {
        List<EntityType> list = new List<EntityType>();
        for (int i = 0; i < UnlockableEntities.Length; ++i)
        {
            EntityType entityType = UnlockableEntities[i];
            string entityEntry =
            PersistentDataManager.Instance.GetEntityEntry(entityType, 
                PersistentDataManager.kCategoryEntityType);
            if (entityEntry == "Tower" || entityEntry == "Castle")
            {
                list.Add(entityType);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// By default, empty (None) slots are dropped, so indices in the result need not match slot
    /// numbers. For example, {A, None, B} gives {A, B}, and with includeEmpty it gives {A, None,
    /// B}, slot for slot.
    /// </summary>
    public EntityType[] GetChosenUnits(bool includeEmpty = false)
    {
        List<EntityType> list = new List<EntityType>();
        for (int index = 0; index < chosenUnits.Length; ++index)
        {
            if (chosenUnits[index] != EntityType.None)
            {
                list.Add(chosenUnits[index]);
                continue;
            }
            else if (includeEmpty)
            {
                list.Add(chosenUnits[index]);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Linear search. Upgraded variants count only if they are listed in availableEntities
    /// themselves.
    /// </summary>
    public bool IsEntityUnlocked(EntityType type)
    {
        for (int i = 0; i < availableEntities.Length; ++i)
        {
            if (type == availableEntities[i])
                return true;
        }
        return false;
    }

    /// <summary>
    /// While the unit-equip tutorial is not completed, the tutorial key is set whenever ContainsHP
    /// returns true. After that, each entity not already unlocked is added to both the unlocked
    /// list and newlyUnlockedEntities. The local list is updated inside the loop, so a type
    /// repeated in newEntities is added only once.
    /// </summary>
    public void AddNewEntities(EntityType[] newEntities)
    {
        if (PlayerPrefs.GetInt(WorldMapTutorialProcessor.Instance.battleLoadoutUnitEquipTutorialCompletedKey) == 0)
        {
            if(ContainsHP(newEntities) )
            {
                string key = WorldMapTutorialProcessor.Instance.battleLoadoutUnitEquipTutorialKey;
                PlayerPrefs.SetInt(key, 1);
            }
        }

        List<EntityType> local_availableEntities = new List<EntityType>(availableEntities);

        for(int i=0; i < newEntities.Length; ++i)
        {
            if(!local_availableEntities.Contains(newEntities[i]))
            {
                newlyUnlockedEntities.Add(newEntities[i]);
                local_availableEntities.Add(newEntities[i]);
            }
        }

        availableEntities = local_availableEntities.ToArray();
        Save();
    }

    /// <summary>
    /// Returns false as soon as any of the three listed catapult or stone-tower types appears.
    /// Otherwise it returns true, including for an empty array.
    /// </summary>
    private bool ContainsHP(EntityType[] entities)
    {
        for (int i = 0; i < entities.Length; ++i)
        {
            if (entities[i] == EntityType.HumanCatapult1 ||
                entities[i] == EntityType.HumanCatapultTower || 
                entities[i] == EntityType.HumanTowerStone)
                return false;
        }

        return true;
    }

    public EntityType[] GetUnlockedTowers()
    {
        List<EntityType> list = new List<EntityType>();
        for (int i = 0; i < availableEntities.Length; ++i)
        {
            EntityType entityType = availableEntities[i];
            string entityEntry =
                PersistentDataManager.Instance.GetEntityEntry(entityType,
                    PersistentDataManager.kCategoryEntityType);
            if (entityEntry == "Tower")
            {
                list.Add(entityType);
            }
        }
        return list.ToArray();
    }

    public EntityType[] GetUnlockedCastleEntities()
    {
        List<EntityType> list = new List<EntityType>();
        for (int i = 0; i < availableEntities.Length; ++i)
        {
            EntityType entityType = availableEntities[i];
            string entityEntry =
                PersistentDataManager.Instance.GetEntityEntry(entityType,
                    PersistentDataManager.kCategoryEntityType);
            if (entityEntry == "Castle")
            {
                list.Add(entityType);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Puts type into slot. If the same type is already equipped in another slot, the two slots
    /// swap, so this method never leaves one unit in two slots. For example, {A, B, C} with
    /// SetChosenUnitSlot(A, 2) becomes {C, B, A}. A slot at or past the array length is ignored
    /// without saving.
    /// </summary>
    public void SetChosenUnitSlot(EntityType type, int slot)
    {
        if (slot >= chosenUnits.Length)
            return;

        int fromWhere = -1;

        for (int i = 0; i < chosenUnits.Length; ++i)
        {
            if (chosenUnits[i] == type && i != slot)
            {
                fromWhere = i;
            }
        }

        var current = chosenUnits[slot];
        chosenUnits[slot] = type;
        if (fromWhere != -1)
        {
            chosenUnits[fromWhere] = current;
        }

        Save();
    }


    public bool IsSaviorUnlocked(SaviorType type)
    {
        for(int i =0; i < availableSaviors.Length; ++i)
        {
            if(type == availableSaviors[i])
                return true;
        }
        return false;
    }

    /// <summary>
    /// Fills card data from the savior's shared data and stamps the requested type on it. The
    /// savior does not need to be unlocked.
    /// </summary>
    public SpellCardData GetPlayerSavior(SaviorType type)
    {
        var pCard = new SpellCardData();
        PersistentDataManager.Instance.GetSaviorSharedData(type, out pCard);
        pCard.saviorType = type;
        return pCard;
    }

    public SaviorType[] GetAllSaviors()
    {
        return availableSaviors;
    }

    /// <summary>
    /// Unlocks the savior only if it is new, and queues it in newlyUnlockedSaviors. Save runs in
    /// both cases.
    /// </summary>
    public void AddSavior(SaviorType saviorType)
    {
        if (!availableSaviors.Contains<SaviorType>(saviorType))
        {
            var savs = new List<SaviorType>(availableSaviors);
            savs.Add(saviorType);
            newlyUnlockedSaviors.Add(saviorType);
            availableSaviors = savs.ToArray();
        }

        Save();
    }

    /// <summary>
    /// Free saviors come first, then premium ones, with empty slots left out of both.
    /// </summary>
    public SaviorType[] GetAllChosenSaviors()
    {
        return GetChosenFreeSaviors().Concat(GetChosenPremiumSaviors()).ToArray();
    }
    
    /// <summary>
    /// Collects the unlocked saviors whose premium-status entry equals "Premium". GetPremiumSaviors
    /// returns every other unlocked savior, so together the two lists split availableSaviors with
    /// no overlap. Setup fills the free slots from this list.
    /// </summary>
    public SaviorType[] GetFreeSaviors()
    {
        List<SaviorType> list = new List<SaviorType>();
        for (int i = 0; i < availableSaviors.Length; ++i)
        {
            SaviorType saviorType = availableSaviors[i];
            string entityEntry =
                PersistentDataManager.Instance.GetSaviorEntry(saviorType,
                    PersistentDataManager.kCategorySaviorPremiumStatus);
            bool isFreeSavior = entityEntry == "Premium";
            if (isFreeSavior)
                list.Add(saviorType);
        }
        return list.ToArray();
    }
    
    public SaviorType[] GetPremiumSaviors()
    {
        List<SaviorType> list = new List<SaviorType>();
        for (int i = 0; i < availableSaviors.Length; ++i)
        {
            SaviorType saviorType = availableSaviors[i];
            string entrry =
                PersistentDataManager.Instance.GetSaviorEntry(saviorType,
                    PersistentDataManager.kCategorySaviorPremiumStatus);
            if (entrry != "Premium")
                list.Add(saviorType);
        }
        return list.ToArray();
    }


    /// <summary>
    /// Uses the same empty-slot rule as GetChosenUnits: None entries are skipped unless
    /// includeEmpty is true.
    /// </summary>
    public SaviorType[] GetChosenPremiumSaviors(bool includeEmpty = false)
    {
        List<SaviorType> list = new List<SaviorType>();
        for (int index = 0; index < chosenPremiumSaviors.Length; ++index)
        {
            if (chosenPremiumSaviors[index] != SaviorType.None)
            {
                list.Add(chosenPremiumSaviors[index]);
                continue;
            }
            if (includeEmpty)
                list.Add(chosenPremiumSaviors[index]);
        }
        return list.ToArray();
    }

    public SaviorType[] GetChosenFreeSaviors(bool includeEmpty = false)
    {
        List<SaviorType> list = new List<SaviorType>();
        for (int index = 0; index < chosenSaviors.Length; ++index)
        {
            if (chosenSaviors[index] != SaviorType.None)
            {
                list.Add(chosenSaviors[index]);
                continue;
            }
            if (includeEmpty)
                list.Add(chosenSaviors[index]);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Applies the same swap rule as SetChosenUnitSlot to the array passed in. Because arrays are
    /// references, the chosen-savior field itself changes. If the type appears more than once, the
    /// last matching index other than slot is swapped.
    /// </summary>
    private void SetSaviorType(SaviorType type, int slot, SaviorType[] savior)
    {
        if (slot >= savior.Length)
            return;
        int fromWhere = -1;
        for (int i = 0; i < savior.Length; ++i)
        {
            if (savior[i] == type && i != slot)
            {
                fromWhere = i;
            }
        }
        SaviorType saviorType = savior[slot];
        savior[slot] = type;
        if (fromWhere != -1)
        savior[fromWhere] = saviorType;
        Save();
    }
    public void SetFreeSaviorSlot(SaviorType type, int slot)
    {
        SetSaviorType(type, slot, this.chosenSaviors);
    }

    public void SetPremiumSaviorSlot(SaviorType type, int slot)
    {
        SetSaviorType(type, slot, this.chosenPremiumSaviors);
    }

    /// <summary>
    /// Relies on a unit's upgrade levels being consecutive enum values after the base type, with
    /// level n at base + n. It compares level currentLevel with currentLevel + 1, so a base value
    /// of 100 at level 2 compares entities 102 and 103. A currentLevel of 10 returns an empty array
    /// at once, and so does a missing entity at either level.
    /// </summary>
    public UpgradeStatTypeDifference[] getUnitDifferences(EntityType entityBaseType, int currentLevel)
    {
        if (currentLevel == 10)
        {
            return new UpgradeStatTypeDifference[0];
        }

        EntityUpgradeInfo e = null;
        EntityUpgradeInfo nE = null;

        PersistentDataManager.Instance.GetEntitySharedData((EntityType) ((int) entityBaseType + currentLevel), out e);
        SingletonMonobehavior<PersistentDataManager>.Instance.GetEntitySharedData((EntityType)((int)entityBaseType + currentLevel + 1), out nE);

        if (e == null || nE == null)
            return new UpgradeStatTypeDifference[0];

        // Only stats that differ are reported, in this order: attack, health, range (upper bound
        // y), armor, crush, attack speed.
        List<UpgradeStatTypeDifference> diffs = new List<UpgradeStatTypeDifference>();

        if (e.bulletPower != nE.bulletPower)
        {
            diffs.Add(new UpgradeStatTypeDifference(UnitStatType.Attack,e.bulletPower, nE.bulletPower));
        }

        if (e.maxHealth != nE.maxHealth)
        {
            diffs.Add(new UpgradeStatTypeDifference(UnitStatType.Health, e.maxHealth, nE.maxHealth));
        }

        if (e.attackRange.y != nE.attackRange.y)
        {
            diffs.Add(new UpgradeStatTypeDifference(UnitStatType.Range, e.attackRange.y, nE.attackRange.y));
        }

        if (e.maxArmor != nE.maxArmor)
        {
            diffs.Add(new UpgradeStatTypeDifference(UnitStatType.Armor, e.maxArmor, nE.maxArmor));
        }

        if (e.castleDamage != nE.castleDamage)
        {
            diffs.Add(new UpgradeStatTypeDifference(UnitStatType.Crush, e.castleDamage, nE.castleDamage));
        }

        // Here the arguments come in next-then-current order, the reverse of the entries above.
        if (e.timeBetweenAttacks != nE.timeBetweenAttacks)
        {
            diffs.Add(new UpgradeStatTypeDifference(UnitStatType.AttackSpeed, nE.timeBetweenAttacks, e.timeBetweenAttacks));
        }

        return diffs .ToArray();
    }
    #endregion

    #region internal methods
    /// <summary>
    /// Builds a fresh save. Slot counts come from the equip-slot JSON, or 3, 1 and 0 when
    /// PersistentDataManager is absent. Each upgrade entry gets a level-1 progress record, and the
    /// level-0 entities and saviors are unlocked. The unit and free savior slots are then filled in
    /// order from the unlocked lists. Extra slots, and every premium slot, keep the enum default
    /// value.
    /// </summary>
    private void Setup()
    {
        if (PersistentDataManager.Exists)
        {
            var equipSlotInfo = GetEquipSlotInfo();
            if (equipSlotInfo != null)
            {
                UnitSlots = equipSlotInfo.startingUnitSlots;
                SaviorSlots = equipSlotInfo.startingFreeSaviorSlots;
                PremiumSaviotSlots = equipSlotInfo.startingPaidSaviorSlots;
            }
        }
        else
        {
            UnitSlots = 3;
            SaviorSlots = 1;
            PremiumSaviotSlots = 0;
        }

        ResetNewlyUnlockedSlot();

        UpgradeInformationContainer[] upgrades = DataProvider.Instance.UpgradeData.GetAllUpgradeData();
        int upgradeAmount = upgrades.Length;
        data = new UpgradeProgressionInformation[upgradeAmount];

        for (int i = 0; i < upgradeAmount; ++i)
        {
            var updated = new UpgradeProgressionInformation();
            SetData(ref updated, upgrades[i]);
            data[i] = updated;
        }

        // availableEntities has to be set before GetPlayerUnlockedUnits runs below, because that
        // method reads it.
        availableEntities = PersistentDataManager.Instance.GetEntitiesUnlockedAtLevel(0);

        //Chosen Units
        var uEntity = GetPlayerUnlockedUnits();
        chosenUnits = new EntityType[UnitSlots];
        for (int i = 0; i < chosenUnits.Length; ++i)
        {
            if (i >= uEntity.Length)
                break;

            chosenUnits[i] = uEntity[i];
        }

        // availableSaviors has to be set before GetFreeSaviors, which filters it.
        availableSaviors = PersistentDataManager.Instance.GetSaviorsUnlockedAtLevel(0);

        //Chosen Saviors
        chosenSaviors = new SaviorType[SaviorSlots];
        var s = GetFreeSaviors();

        FillSaviorSlots(chosenSaviors, s);

        chosenPremiumSaviors = new SaviorType[PremiumSaviotSlots];
        var ss = GetPremiumSaviors();

        Save();
    }

    /// <summary>
    /// Copies min(slots.Length, saviors.Length) entries in order. For example, 3 slots and 1 savior
    /// fills only slot 0.
    /// </summary>
    private void FillSaviorSlots(SaviorType[] slots, SaviorType[] saviors)
    {
        for (int i = 0; i < slots.Length; ++i)
        {
            if (i >= saviors.Length)
                break;

            slots[i] = saviors[i];
        }
    }
    
    /// <summary>
    /// Every unit starts at numerical level 1 and ability level 0, with the upgrade entity that
    /// UpgradeData gives for level 1.
    /// </summary>
    private void SetData(ref UpgradeProgressionInformation toSet, UpgradeInformationContainer container)
    {
        toSet.abilityName = container.abilityName;
        toSet.unitType = container.unitType;
        toSet.currentAbilityLevel = 0;
        toSet.currentUpgradeEntity = DataProvider.Instance.UpgradeData.GetUpgradeType(container.unitType, 1);
        toSet.currentNumericalUnitLevel = 1;
    }
    
    /// <summary>
    /// Returns the current upgrade entity, or the input type unchanged when no progress record
    /// exists.
    /// </summary>
    public EntityType GetCurrentUnitLevel(EntityType type)
    {
        UpgradeProgressionInformation progress = GetUnitProgress(type);
        if (progress != null)
            return progress.currentUpgradeEntity;

        return type;
    }

    public int GetCurrentNumericalUnitLevel(EntityType type)
    {
        UpgradeProgressionInformation progress = GetUnitProgress(type);
        if (progress != null)
            return progress.currentNumericalUnitLevel;

        return -1;
    }

    /// <summary>
    /// Matches ability names without regard to case and returns the first match. It returns -1 when
    /// no record has that name.
    /// </summary>
    public int GetCurrentAbilityLevel(string abilityName)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            UpgradeProgressionInformation up_data = data[i];
            if (Utils.EqualIgnoreCase(up_data.abilityName, abilityName))
            {
                return up_data.currentAbilityLevel;
            }
        }
        return -1;
    }

    public int GetCurrentAbilityLevel(EntityType type)
    {
        UpgradeProgressionInformation progress = GetUnitProgress(type);
        if (progress != null)
            return progress.currentAbilityLevel;

        return -1;
    }

    /// <summary>
    /// Returns -1 when the unit has no progress and 0 when it is at or above the maximum level.
    /// Otherwise it returns the cost of the next level, so level 3 of a maximum of 5 returns the
    /// cost of level 4.
    /// </summary>
    public int GetNextUnitLevelCost(EntityType type)
    {
        int currentLevel = GetCurrentNumericalUnitLevel(type);
        if (currentLevel < 0)
        {
            return currentLevel;
        }      

        if (currentLevel >= DataProvider.Instance.UpgradeData.GetMaxUnitLevel(type))
        {
            return 0;
        }

        return DataProvider.Instance.UpgradeData.GetCostOfLevelUpgrade(type, currentLevel + 1);
    }

    public string GetUnitAbilityName(EntityType type)
    {
        UpgradeProgressionInformation progress = GetUnitProgress(type);
        if (progress != null)
            return progress.abilityName;

        return null;
    }

    /// <summary>
    /// Maps the stored ability name to an ability class using exact, case-sensitive comparisons.
    /// Unknown names, and units without progress, give null.
    /// </summary>
    public Type GetUnitAbility(EntityType type)
    {
        UpgradeProgressionInformation progress = GetUnitProgress(type);
        if (progress != null)
        {
            if (progress.abilityName.Equals("Front Line Soldiers"))
            {
                return typeof(FrontLineAbility);
            }
            if (progress.abilityName.Equals("Attract Fire"))
            {
                return typeof(ChainLightningAbility);
            }
            if (progress.abilityName.Equals("Attract Fire"))
            {
                return typeof(FireMissileAbility);
            }
            if (progress.abilityName.Equals("Distracting Fire"))
            {
                return typeof(DistractingFireAbility);
            }
            if (progress.abilityName.Equals("Berserk"))
            {
                return typeof(BerserkAbility);
            }
            if (progress.abilityName.Equals("More Damage!"))
            {
                return typeof(ReloadAbility);
            }
            if (progress.abilityName.Equals("Looping Shot"))
            {
                return typeof(DeathFromAboveAbility);
            }
            if (progress.abilityName.Equals("Micro Explosion"))
            {
                return typeof(ExplosiveShotAbility);
            }
            if (progress.abilityName.Equals("Til The Last"))
            {
                return typeof(TilTheLastAbility);
            }
            if (progress.abilityName.Equals("Fiery Revenge"))
            {
                return typeof(BetterUnderPressureAbility);
            }
        }

        return null;
    }

    /// <summary>
    /// Only raises the ability level. A target above the maximum, or not above the current level,
    /// leaves the level as it is. Once a DataProvider exists, the method saves and returns the
    /// record in every case.
    /// </summary>
    public UpgradeProgressionInformation UnlockAbilityLevel(EntityType type, int levelToUnlock)
    {
        if (!DataProvider.Exists)
        {
            string log = "UpgradeProgress::UnlockNextLevel No DataProvider instance!";
            Debug.Log(log);
            return null;
        }

        UpgradeProgressionInformation progress = GetUnitProgress(type);

        int newLevel = levelToUnlock;
        if (newLevel <= DataProvider.Instance.UpgradeData.GetMaxAbilityLevel(type))
        {
            if (newLevel > progress.currentAbilityLevel)
            {
                progress.currentAbilityLevel = newLevel;
            }
        }

        Save();
        return progress;
    }

    /// <summary>
    /// Asks for current + 1. Nothing happens when the unit has no progress record.
    /// </summary>
    public void UnlockNextAbilityLevel(EntityType type)
    {
        UpgradeProgressionInformation progress = GetUnitProgress(type);
        if (progress != null)
        {
            UnlockAbilityLevel(type, (progress.currentAbilityLevel + 1));
        }
    }

    /// <summary>
    /// Lowers the ability level by one, stopping at 0. Save runs even when no record was found.
    /// </summary>
    public void DegradeAbilityLevel(EntityType type)
    {
        UpgradeProgressionInformation progress = GetUnitProgress(type);
        if (progress != null)
        {
            progress.currentAbilityLevel -= 1;
            if (progress.currentAbilityLevel < 0)
                progress.currentAbilityLevel = 0;
        }

        Save();
    }

    /// <summary>
    /// Looks up the upgrade entity for levelToUnlock. It moves to that entity only if the entity is
    /// higher than the current one and strictly below GetMaxUpgrade. Each successful call raises
    /// the numerical level by exactly one. It returns without saving when no progress record
    /// exists.
    /// </summary>
    public void UnlockUnitLevel(EntityType type, int levelToUnlock)
    {
        if (!DataProvider.Exists)
        {
            string log = "UpgradeProgress::UnlockNextLevel No DataProvider instance!";
            Debug.Log(log);
            return;
        }

        EntityType newType = DataProvider.Instance.UpgradeData.GetUpgradeType(type, levelToUnlock);
        UpgradeProgressionInformation progress = GetUnitProgress(type);
        if (progress != null)
        {
            if (newType != EntityType.None)
            {
                if (newType > progress.currentUpgradeEntity)
                {
                    if (newType < DataProvider.Instance.UpgradeData.GetMaxUpgrade(type))
                    {
                        progress.currentUpgradeEntity = newType;
                        progress.currentNumericalUnitLevel++;
                    }
                }
            }
        }
        else
        {
            string log = "Upgrade::UnlockNextLevel No unit progress found for " + type;
            Debug.Log(log);
            return;
        }

        Save();
    }

    /// <summary>
    /// Steps the upgrade entity up by one enum value. This depends on a unit's upgrades being
    /// consecutive values. The step is refused once the current entity is at or above
    /// GetMaxUpgrade, so the maximum itself can be reached. On failure it returns null without
    /// saving.
    /// </summary>
    public UpgradeProgressionInformation UnlockNextLevel(EntityType type)
    {
        if (!DataProvider.Exists)
        {
            string log = "UpgradeProgress::UnlockNextLevel No DataProvider instance!";
            Debug.Log(log);
            return null;
        }

        UpgradeProgressionInformation progress = GetUnitProgress(type);
        if (progress != null)
        {
            EntityType oldType = progress.currentUpgradeEntity;
            if (oldType >= DataProvider.Instance.UpgradeData.GetMaxUpgrade(type))
            {
                string log = "Upgrade::UnlockNextLevel For " + type + " cannot unlock more, reached max upgrade level.";
                Debug.Log(log);
                return null;
            }
            progress.currentUpgradeEntity = progress.currentUpgradeEntity + 1;
            progress.currentNumericalUnitLevel++;
        }
        else
        {
            string log = "Upgrade::UnlockNextLevel No unit progress found for " + type;
            Debug.Log(log);
            return null;
        }

        Save();
        return progress;
    }

    /// <summary>
    /// Mirrors UnlockNextLevel downward. It steps one enum value down and stops at GetMinUpgrade,
    /// and the numerical level falls with it.
    /// </summary>
    public void DegradeLevel(EntityType type)
    {
        if (!DataProvider.Exists)
        {
            string log = "UpgradeProgress::UnlockNextLevel No DataProvider instance!";
            Debug.Log(log);
            return;
        }

        UpgradeProgressionInformation progress = GetUnitProgress(type);
        if (progress != null)
        {
            EntityType oldType = progress.currentUpgradeEntity;
            if (oldType <= DataProvider.Instance.UpgradeData.GetMinUpgrade(type))
            {
                string log = "Upgrade::DegradeLevel For " + type + " cannot degrade more, reached min upgrade level.";
                Debug.Log(log);
                return;
            }

            progress.currentUpgradeEntity = progress.currentUpgradeEntity - 1;
            progress.currentNumericalUnitLevel--;
        }
        else
        {
            string log = "Upgrade::DegradeLevel No unit progress found for " + type;
            Debug.Log(log);
            return;
        }

        Save();
    }

    /// <summary>
    /// Maps any upgrade entity to its base type first, so base and upgraded types find the same
    /// record. It returns null when there is no DataProvider (logged as an error), when the type
    /// has no base type, or when no record matches.
    /// </summary>
    public UpgradeProgressionInformation GetUnitProgress(EntityType type)
    {
        if (!DataProvider.Exists)
        {
            string log = "UpgradeProgress::UnlockNextLevel No DataProvider instance!";
            Debug.LogError(log);
            return null;
        }

        EntityType baseType = DataProvider.Instance.UpgradeData.GetBaseType(type);
        if (baseType == EntityType.None)
        {
            return null;
        }

        for (int i = 0; i < data.Length; ++i)
        {
            UpgradeProgressionInformation up_data = data[i];
            if (up_data.unitType == baseType)
            {
                return up_data;
            }
        }

        return null;
    }
    #endregion
}
