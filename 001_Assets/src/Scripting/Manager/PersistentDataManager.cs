/*
 * Loads the game's static data at startup and serves it to the rest of the game as a singleton.
 * Awake first caches enum name arrays. ParseTextAssets then reads the assigned text assets: JSON
 * for global and battle settings, CSV sheets for levels, entities, saviors and AI, one waves text
 * split per scene, two float matrices, and a table mapping field names to buff bitmasks. Entity
 * and savior rows become typed objects on demand by reflection and are cached as shared instances
 * keyed by row and type. Local copies are made from those field by field, with numeric fields
 * scaled by matching buffs and clamped to per-difficulty ranges that are read when a row is first
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.Linq;
using Object = UnityEngine.Object;

// persistent data manager contains logic for loading in holder objects (loading in unit data etc)
public class PersistentDataManager : SingletonMonobehavior<PersistentDataManager>
{
    /// <summary>
    /// Equals the "Type" column name that GetAllUnlockableEntities reads as a literal to filter
    /// units, towers and castle entities.
    /// </summary>
    public const string kCategoryEntityType = "Type";
    /// <summary>
    /// Equals the column name that GetAllUnlockableSaviors reads as a literal to filter free and
    /// premium saviors.
    /// </summary>
    public const string kCategorySaviorPremiumStatus = "Free/Premium";

    /// <summary>
    /// Rebuilt from the level CSV in Awake, with one entry per sheet row in sheet order; the level
    /// lookups scan it linearly.
    /// </summary>
    public PersistentLevelData[] persistentLevelDatas;
    public PersistantTextAssets textAssets;

    private GenericBattleData m_genericBattleData;
    private GlobalData m_globalData;
    /// <summary>
    /// Public instance fields per type, keyed by the type's full name, so reflection runs once per
    /// type.
    /// </summary>
    private Dictionary<string, FieldInfo[]> m_typeFieldCache;
    /// <summary>
    /// Maps a data field name to a bitmask in which bit n is set when buff type n changes that
    /// field; keys ignore case.
    /// </summary>
    private Dictionary<string, int> m_buffEffectedCache;

    /// <summary>
    /// Enum names indexed by enum integer value, filled by GetEnumData and read by the static
    /// lookups and the parse hook.
    /// </summary>
    private static string[] s_entityNames;
    private static string[] s_saviorNames;
    private static string[] s_raceTypeNames;
    private static string[] s_unitTypeNames;
    private static string[] s_difficultyTypeNames;

    /// <summary>
    /// Reused buffer for GetAllStagesInLevel; callers receive a copy made by ToArray, never this
    /// list.
    /// </summary>
    private List<PersistentLevelData> m_getAllStagesCache = new List<PersistentLevelData>();

    /// <summary>
    /// Loaded prefabs keyed by Resources path; only successful loads are stored.
    /// </summary>
    private Dictionary<string, GameObject> m_prefabCache = new Dictionary<string, GameObject>(20);

    /// <summary>
    /// Min and max per difficulty, keyed by row name plus field name and ignoring case; filled
    /// lazily whenever a row is read into an object.
    /// </summary>
    private Dictionary<string, DifficultyDataClamp> m_difficultyClampData;

    /// <summary>
    /// One reusable argument carrier for the local data methods. It is cleared after each call, so
    /// it holds no caller objects between calls.
    /// </summary>
    private AllDataParams m_allDataParams = new AllDataParams();
    /// <summary>
    /// Column suffixes for difficulty clamps, built in Awake from the difficulty enum names plus
    /// "Val"; for example, Easy gives "EasyVal".
    /// </summary>
    private string m_easyExt;
    private string m_mediumExt;
    private string m_hardExt;

    private string m_unitStrengthKey = "";
    private string m_unitWeaknessKey = "";
    private string m_archerTowerStrengthKey = "";
    private string m_cannonTowerStrengthKey = "";
    private string m_catapultTowerStrengthKey = "";
    private string m_castleStrengthKey = "";
    private string m_castleCannonStrengthKey = "";

    /// <summary>
    /// Shared entity objects keyed by row name plus type name. The shared getters hand out these
    /// same instances, so edits to them affect later reads.
    /// </summary>
    private Dictionary<string, object> m_entityLocalCache;
    private SpreadsheetData m_entityTypeData;
    private Dictionary<string, object> m_saviorLocalCache;
    private SpreadsheetData m_saviorTypeData;
    private SpreadsheetData m_brainTypeData;

    /// <summary>
    /// Aggro priority for a pair of entity types, indexed by both enum integers.
    /// </summary>
    private float[,] m_entityPriortyValues;
    /// <summary>
    /// Table indexed by two damage type integers and read by GetWeaknessValue.
    /// </summary>
    private float[,] m_damageTypeWeaknessValues;

    /// <summary>
    /// Joins the localized label with the localized name of the damage type that beats this one;
    /// for example, Melee has weakness Magic, so the second part is Localization.Get("Magic").
    /// </summary>
    public string GetUnitWeaknessString(DamageType damage)
    {
        return Localization.Get(m_unitWeaknessKey) + "" + Localization.Get(GetDamageTypeWeakness(damage).ToString());
    }

    /// <summary>
    /// Same as above, but with the type this one beats: Melee is strong against Ranged.
    /// </summary>
    public string GetUnitStrengthString(DamageType damage)
    {
        return Localization.Get(m_unitStrengthKey) + "" + Localization.Get(GetDamageTypeStrength(damage).ToString());
    }

    /// <summary>
    /// Every entity type not listed, not only the castle, falls to the castle key.
    /// </summary>
    public string GetTowerStrengthString(EntityType tower)
    {
        switch (tower)
        {
            case EntityType.HumanArcherTower:
                return Localization.Get(m_archerTowerStrengthKey);
            case EntityType.HumanCannonTower:
                return Localization.Get(m_cannonTowerStrengthKey);
            case EntityType.HumanCatapultTower:
                return Localization.Get(m_catapultTowerStrengthKey);
            case EntityType.HumanCastleCannon:
                return Localization.Get(m_castleCannonStrengthKey);
            default:
                return Localization.Get(m_castleStrengthKey);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Both caches must exist before any data is read; their keys are compared ignoring case.
        m_difficultyClampData = new Dictionary<string, DifficultyDataClamp>(StringComparer.OrdinalIgnoreCase);
        m_typeFieldCache = new Dictionary<string, FieldInfo[]>(10, StringComparer.OrdinalIgnoreCase);

        // Registered before parsing so that list-typed cells in the text assets are handled; it is
        // removed in OnDestroy so it stops running once this manager is gone.
        UtilsParse.tryParseFieldExtensionMethods += TryParseStringExtras;

        // populateCaches
        GetEnumData();

        m_easyExt = GetDifficultyTypeString(DifficultyType.Easy) + "Val";
        m_mediumExt = GetDifficultyTypeString(DifficultyType.Med) + "Val";
        m_hardExt = GetDifficultyTypeString(DifficultyType.Hard) + "Val";

        ParseTextAssets();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UtilsParse.tryParseFieldExtensionMethods -= TryParseStringExtras;
    }

    void ParseTextAssets()
    {
        var staticData = textAssets.globalDataJson;
        var genericBattleData = textAssets.genericBattleDataJson;
        var levelDataText = textAssets.levelDataText;

        ParseStaticData(staticData);
        ParseBattleData(genericBattleData);
        // Also splits the waves text, which needs each level's sceneName from this sheet.
        ParseLevelDataText(levelDataText);

        ParseEntityData(textAssets.unitDataText);
        ParseSaviorData(textAssets.saviorDataText);
        ParseAiData(textAssets.aiDataText);

        ParseAggroPriortyText(textAssets.aggroPriortyText);
        ParseDamageTypeText(textAssets.damageTypeWeaknessText);
        ParseBuffFieldText(textAssets.buffFieldEffectsText);
    }

    void GetEnumData()
    {
        // Enum.GetNames returns names ordered by value, and callers index these arrays with (int)
        // casts. These enums must therefore keep values 0 through n-1 without gaps for a lookup to
        // match.
        var entityNames = Enum.GetNames(typeof(EntityType));
        var saviorNames = Enum.GetNames(typeof(SaviorType));
        s_raceTypeNames = Enum.GetNames(typeof(RaceType));
        s_unitTypeNames = Enum.GetNames(typeof(UnitType));
        s_difficultyTypeNames = Enum.GetNames(typeof(DifficultyType));

        s_saviorNames = saviorNames;
        s_entityNames = entityNames;
    }

    void ParseLevelDataText(TextAsset levelDataText)
    {
        var spreadSheet = SpreadsheetData.ParseCsvAsset(levelDataText);

        // One entry per sheet row, replacing any array assigned in the inspector.
        persistentLevelDatas = new PersistentLevelData[spreadSheet.rowEntries.Length];

        for (int i = 0; i < persistentLevelDatas.Length; ++i)
        {
            var rowID = spreadSheet.rowEntries[i];
            var persistentLevelData = new PersistentLevelData
            {
                stageRecord = new StageDetails(),
            };

            // The same row fills both the level object and its nested stage record, so a column
            // can land in either one by field name.
            spreadSheet.FillObject(rowID, persistentLevelData, false);
            spreadSheet.FillObject(rowID, persistentLevelData.stageRecord, false);

            // Parse the level/stage number from the internalName
            var rowIDParse = rowID.Split(new[] { "_STAGE_", "_DIFF_" }, StringSplitOptions.None);

            // For "LEVEL_0_STAGE_1_DIFF_2" the split gives "LEVEL_0", "1" and "2", which yields
            // level 0, stage 1 and difficulty 2. Non-numeric parts make Convert.ToInt32 throw
            // FormatException.
            if (rowIDParse.Length > 1)
            {
                rowIDParse[0] = rowIDParse[0].Replace("LEVEL_", String.Empty);
                rowIDParse[1] = rowIDParse[1].Replace("STAGE_", String.Empty);
                rowIDParse[2] = rowIDParse[2].Replace("DIFF_", String.Empty);

                persistentLevelData.stageRecord.levelNumber = Convert.ToInt32(rowIDParse[0]);
                persistentLevelData.stageRecord.stageNumber = Convert.ToInt32(rowIDParse[1]);
                persistentLevelData.stageRecord.difficultyNumber = Convert.ToInt32(rowIDParse[2]);
            }
            else
            {
                // A row without the separators takes its row index as the level number.
                Debug.Log("Can't parse level number from entryName @ " + i + ", expects format: LEVEL_0_STAGE_1_DIFF_2");
                persistentLevelData.stageRecord.levelNumber = i;
            }

            persistentLevelDatas[i] = persistentLevelData;
        }

        ParseLevelWavesDataText();
    }

    /// <summary>
    /// Splits one waves text into a block per level. Each block starts just after the level's
    /// sceneName and ends where the next entry's sceneName appears. The last entry takes the rest
    /// of the text from its sceneName on, provided that name is found past the first character.
    /// </summary>
    void ParseLevelWavesDataText()
    {
        TextAsset levelDataText = textAssets.wavesDataText;
        var stageDataStr = levelDataText.ToString();

        int numLevels = persistentLevelDatas.GetLength(0);

        for (int i = 0; i < numLevels; ++i)
        {
            int levelStartIndex = stageDataStr.IndexOf(persistentLevelDatas[i].sceneName);

            string wavesDataStr = String.Empty;

            if (i + 1 < numLevels)
            {
                int nextLevelIndex = stageDataStr.IndexOf(persistentLevelDatas[i + 1].sceneName);

                if (nextLevelIndex != -1 && nextLevelIndex != levelStartIndex)
                {
                    levelStartIndex += persistentLevelDatas[i].sceneName.Length;
                    // For example, sceneName "A" at index 0 with the next name "B" at index 10
                    // gives the 9 characters from index 1 through 9.
                    wavesDataStr = stageDataStr.Substring(levelStartIndex, nextLevelIndex - levelStartIndex);
                }
            }
            else if (levelStartIndex > 0)
            {
                wavesDataStr = stageDataStr.Substring(levelStartIndex);
            }

            // The block is written to every entry sharing this sceneName, so later passes
            // overwrite earlier ones. For entries A, A, B, the first pass finds the next name at
            // the same index and sets both A entries empty; the second pass then gives both the
            // text between A's name and B's.
            for (int j = 0; j < numLevels; ++j)
            {
                if (wavesDataStr != null && persistentLevelDatas[j].sceneName == persistentLevelDatas[i].sceneName)
                {
                    persistentLevelDatas[j].wavesData = wavesDataStr;
                }
            }
        }
    }

    void ParseBattleData(TextAsset battleDataJson)
    {
        m_genericBattleData = UtilsParse.JsonObjectParse<GenericBattleData>(battleDataJson);
    }

    void ParseStaticData(TextAsset staticDataJson)
    {
        // Global colors and sprite names used by the color and icon getters come from this object.
        m_globalData = UtilsParse.JsonObjectParse<GlobalData>(staticDataJson);
    }

    void ParseEntityData(TextAsset dataCsv)
    {
        var result = SpreadsheetData.TryParseCsvAsset(dataCsv, out m_entityTypeData);

        if (!result)
        {
            // A failed parse is only logged, and loading goes on.
            Debug.LogError("ParseCSV: " + dataCsv.name + " Failed, unable to parse CSV");
        }

        // The object cache is reset whenever the sheet is parsed, so no objects built from an
        // earlier sheet survive.
        m_entityLocalCache = new Dictionary<string, object>();
    }

    void ParseSaviorData(TextAsset dataCsv)
    {
        var result = SpreadsheetData.TryParseCsvAsset(dataCsv, out m_saviorTypeData);

        if (!result)
        {
            Debug.LogError("ParseCSV: " + dataCsv.name + " Failed, unable to parse CSV");
        }

        m_saviorLocalCache = new Dictionary<string, object>();
    }

    void ParseAiData(TextAsset dataCsv)
    {
        if (!SpreadsheetData.TryParseCsvAsset(dataCsv, out m_brainTypeData))
        {
            Debug.LogError("ParseCSV: " + dataCsv.name + " Failed, unable to parse CSV");
        }
    }

    void ParseAggroPriortyText(TextAsset aggroPriortyText)
    {
        // Parses with the invariant culture, so a value such as "0.5" reads the same on devices
        // whose locale uses a comma as the decimal separator.
        m_entityPriortyValues = UtilsParse.ParseCsvEnumFromString<float>(aggroPriortyText.text, 144, typeof(EntityType), new CsvReadParams(2, 1, 0, 0), s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
    }

    void ParseDamageTypeText(TextAsset damageTypeWeaknessCsv)
    {
        m_damageTypeWeaknessValues = UtilsParse.ParseCsvEnumFromString<float>(damageTypeWeaknessCsv.text, 5, typeof(DamageType), new CsvReadParams(2, 1, 0, 0), s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
    }

    void ParseBuffFieldText(TextAsset buffFieldEffectsCsv)
    {
        // Each column is a data field name and each row is a buff type; a true cell means that
        // buff changes that field.
        m_buffEffectedCache = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        var csvData = SpreadsheetData.ParseCsvAsset(buffFieldEffectsCsv);

        var buffType = typeof(BuffType);

        for (int colIndex = 0; colIndex < csvData.colEntries.Length; colIndex++)
        {
            var strField = csvData.colEntries[colIndex];

            int cachedField = 0;
            // build field int
            for (int rowIndex = 0; rowIndex < csvData.rowEntries.Length; rowIndex++)
            {
                var strBuffType = csvData.rowEntries[rowIndex];

                if (String.IsNullOrEmpty(strBuffType))
                {
                    continue;
                }

                // Only true cells count; rows with empty names were skipped above.
                var tryParseValue = UtilsParse.BoolParse(csvData.dataEntries[rowIndex, colIndex]);

                if (tryParseValue)
                {
                    object result;
                    // An unknown buff name is logged and skipped without aborting the column.
                    if (!UtilsParse.EnumTryParse(strBuffType, buffType, out result))
                    {
                        Debug.LogError("Bad buff type enum, trying to parse: " + strBuffType + " from file: " + buffFieldEffectsCsv.name);
                        continue;
                    }

                    var buffEnum = (BuffType)(int)result;
                    // Each buff type owns one bit; for example, value 3 sets 8. C# masks an int
                    // shift count to five bits, so buff values must stay below 32 for the bits to
                    // stay distinct.
                    var buffBitValue = 1 << (int)buffEnum;

                    cachedField |= buffBitValue;
                }
            }

            // skip adding if no value was found
            if (cachedField == 0)
            {
                continue;
            }

            // Add throws on a repeated column name, compared ignoring case, because the dictionary
            // rejects duplicate keys.
            m_buffEffectedCache.Add(strField, cachedField);
        }
    }

    /// <summary>
    /// Loads through Resources once per path and serves later calls from the cache. A missing or
    /// non-GameObject asset is logged and returns null without being cached, so each retry loads
    /// again.
    /// </summary>
    public GameObject GetPrefab(string prefabPath)
    {
        Object prefabObj;
        GameObject prefabGo;
        if (!m_prefabCache.TryGetValue(prefabPath, out prefabGo))
        {
            prefabObj = Resources.Load(prefabPath);

            prefabGo = prefabObj as GameObject;
            if (prefabGo == null)
            {
                Debug.LogError("Could not locate valid prefab at: " + prefabPath);
                return null;
            }
            m_prefabCache.Add(prefabPath, prefabGo);
        }
        return prefabGo;
    }

    public void ClearPrefabs()
    {
        m_prefabCache.Clear();
        // Clearing the cache first drops these references, so UnloadUnusedAssets can free the
        // prefabs that nothing else uses.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Compares the "Level Unlocked" cell as text against level.ToString(), so "3" matches level 3
    /// but "03" does not. Names not found in SaviorType map to SaviorType.None.
    /// </summary>
    public SaviorType[] GetSaviorsUnlockedAtLevel(int level)
    {
        List<SaviorType> levelSavior = new List<SaviorType>();

        var index = m_saviorTypeData.GetColumnIndexByName("Level Unlocked");

        for (int i = 0; i < m_saviorTypeData.rowEntries.Length; ++i)
        {
            if (m_saviorTypeData.dataEntries[i, index].Equals(level.ToString()))
            {
                levelSavior.Add(GetSaviorTypeFromString(m_saviorTypeData.rowEntries[i]));
            }
        }
        return levelSavior.ToArray();
    }

    /// <summary>
    /// Returns the saviors whose "Level Unlocked" cell equals the given level as text, using the
    /// same scan as GetSaviorsUnlockedAtLevel.
    /// </summary>
    public SaviorType[] GetAllFreeSaviors(int level)
    {
        List<SaviorType> levelSavior = new List<SaviorType>();

        var index = m_saviorTypeData.GetColumnIndexByName("Level Unlocked");

        for (int i = 0; i < m_saviorTypeData.rowEntries.Length; ++i)
        {
            if (m_saviorTypeData.dataEntries[i, index].Equals(level.ToString()))
            {
                levelSavior.Add(GetSaviorTypeFromString(m_saviorTypeData.rowEntries[i]));
            }
        }
        return levelSavior.ToArray();
    }

    /// <summary>
    /// Entity counterpart of the savior level match: an exact text match on "Level Unlocked".
    /// </summary>
    public EntityType[] GetEntitiesUnlockedAtLevel(int level)
    {
        List<EntityType> levelEntities = new List<EntityType>();

        var index = m_entityTypeData.GetColumnIndexByName("Level Unlocked");

        for (int i = 0; i < m_entityTypeData.rowEntries.Length; ++i)
        {
            if (m_entityTypeData.dataEntries[i, index].Equals(level.ToString()))
            {
                levelEntities.Add(GetEntityTypeFromString(m_entityTypeData.rowEntries[i]));
            }
        }
        return levelEntities.ToArray();
    }
    
    /// <summary>
    /// Keeps every row whose "Level Unlocked" cell is not "-1" and whose type, compared ignoring
    /// case, is not excluded by a false flag. For example, with towers false, a "Tower" row
    /// unlocked at 2 is dropped and a "Unit" row at 2 is kept, while a "-1" row is dropped either
    /// way.
    /// </summary>
    public EntityType[] GetAllUnlockableEntities(bool units = true, bool towers = true, bool castleEntities = true)
    {
        int level = -1;

        List<EntityType> levelEntities = new List<EntityType>();

        var index1 = m_entityTypeData.GetColumnIndexByName("Level Unlocked");
        var index2 = m_entityTypeData.GetColumnIndexByName("Type");

        for (int i = 0; i < m_entityTypeData.rowEntries.Length; ++i)
        {
            // early out not match level
            var levelNotMatch = !m_entityTypeData.dataEntries[i, index1].Equals(level.ToString());

            if(!units && m_entityTypeData.dataEntries[i, index2].EqualIgnoreCase("Unit"))
            {
                continue;
            }

            if(!towers && m_entityTypeData.dataEntries[i, index2].EqualIgnoreCase("Tower"))
            {
                continue;
            }

            if(!castleEntities && m_entityTypeData.dataEntries[i, index2].EqualIgnoreCase("Castle"))
            {
                continue;
            }

            // basic level filter criteria
            if (!levelNotMatch)
            {
                // A cell equal to "-1" makes levelNotMatch false, and the row is dropped here.
                continue;
            }

            levelEntities.Add(GetEntityTypeFromString(m_entityTypeData.rowEntries[i]));
        }
        return levelEntities.ToArray();
    }
    
    /// <summary>
    /// Same filter as above on the "Free/Premium" column, compared ignoring case; a row with any
    /// other value there passes both flags.
    /// </summary>
    public SaviorType[] GetAllUnlockableSaviors(bool free = true, bool premium = true)
    {
        int level = -1;

        List<SaviorType> levelSaviors = new List<SaviorType>();

        var index1 = m_saviorTypeData.GetColumnIndexByName("Level Unlocked");
        var index2 = m_saviorTypeData.GetColumnIndexByName("Free/Premium");

        for (int i = 0; i < m_saviorTypeData.rowEntries.Length; ++i)
        {
            // early out not match level
            var levelNotMatch = !m_saviorTypeData.dataEntries[i, index1].Equals(level.ToString());
            
            if(!free && m_saviorTypeData.dataEntries[i, index2].EqualIgnoreCase("Free"))
            {
                continue;
            }

            if(!premium && m_saviorTypeData.dataEntries[i, index2].EqualIgnoreCase("Premium"))
            {
                continue;
            }

            // basic level filter criteria
            if (!levelNotMatch)
            {
                continue;
            }

            levelSaviors.Add(GetSaviorTypeFromString(m_saviorTypeData.rowEntries[i]));
        }

        return levelSaviors.ToArray();
    }

    /// <summary>
    /// An entity is returned if its race matches or, failing that, if its type does; the continue
    /// stops a row that matches both from being added twice. Enum values outside the name arrays
    /// throw IndexOutOfRangeException.
    /// </summary>
    public EntityType[] getEntitiesBy(RaceType race, UnitType type)
    {
        var raceName = s_raceTypeNames[(int) race];
        var typeName = s_unitTypeNames[(int) type];

        List<EntityType> entitiesFound = new List<EntityType>();

        var raceIndex = m_entityTypeData.GetColumnIndexByName("Race");
        var unitIndex = m_entityTypeData.GetColumnIndexByName("Type");

        for (int i = 0; i < m_entityTypeData.rowEntries.Length; ++i)
        {
            if (raceName != null && m_entityTypeData.dataEntries[i, raceIndex].Equals(raceName))
            {
                entitiesFound.Add(GetEntityTypeFromString(m_entityTypeData.rowEntries[i]));
                continue;
            }
            if (typeName != null && m_entityTypeData.dataEntries[i, unitIndex].Equals(typeName))
            {
                entitiesFound.Add(GetEntityTypeFromString(m_entityTypeData.rowEntries[i]));
            }
        }
        return entitiesFound.ToArray();
    }

    public static string GetEntityTypeString(EntityType type)
    {
        // Calls GetEnumData on the singleton instance when the names are not yet filled, so this
        // works even before Awake has run.
        if (s_entityNames == null)
        {
            SingletonMonobehavior<PersistentDataManager>.Instance.GetEnumData();
        }

        return s_entityNames[(int) type];
    }

    public static string GetEntityTypeString(int typeIndex)
    {
        if (s_entityNames == null)
        {
            SingletonMonobehavior<PersistentDataManager>.Instance.GetEnumData();
        }

        return s_entityNames[typeIndex];
    }

    /// <summary>
    /// Case-insensitive linear search. Unknown names give EntityType.None, and the found index is
    /// cast straight to the enum.
    /// </summary>
    public static EntityType GetEntityTypeFromString(string entityName)
    {
        if (s_entityNames == null)
        {
            SingletonMonobehavior<PersistentDataManager>.Instance.GetEnumData();
        }

        for (int i = 0; i < s_entityNames.Length; ++i)
        {
            if (s_entityNames[i].EqualIgnoreCase(entityName))
            {
                return (EntityType) i;
            }
        }

        return EntityType.None;
    }
    
    public static SaviorType GetSaviorTypeFromString(string saviorName)
    {
        if (s_saviorNames == null)
        {
            SingletonMonobehavior<PersistentDataManager>.Instance.GetEnumData();
        }

        for (int i = 0; i < s_saviorNames.Length; ++i)
        {
            if (s_saviorNames[i].EqualIgnoreCase(saviorName))
            {
                return (SaviorType) i;
            }
        }
        
        return SaviorType.None;
    }

    public static string GetSaviorTypeString(SaviorType type)
    {
        // Unlike the entity lookups, this method and GetDifficultyTypeString do not fill the names
        // themselves, so GetEnumData must have run first.
        return s_saviorNames[(int) type];
    }

    public static string GetDifficultyTypeString(DifficultyType type)
    {
        return s_difficultyTypeNames[(int)type];
    }

    public GenericBattleData GetBattleData()
    {
        return m_genericBattleData;
    }

    /// <summary>
    /// Scans every entry and keeps the last match, so when level, stage and difficulty repeat, the
    /// later row wins. Returns null when nothing matches; the defaults ask for stage 0 at
    /// difficulty 0.
    /// </summary>
    public PersistentLevelData GetLevelData(int levelId, int stageId = 0, int difficultyId = 0)
    {
        PersistentLevelData data = null;

        for (int i = 0; i < persistentLevelDatas.Length; ++i)
        {
            bool levelMatch = persistentLevelDatas[i].LevelNumber == levelId;
            bool stageMatch = persistentLevelDatas[i].StageNumber == stageId;
            bool difficultyMatch = persistentLevelDatas[i].DifficultyNumber == difficultyId;

            if (levelMatch && stageMatch && difficultyMatch)
            {
                data = persistentLevelDatas[i];
            }
        }

        return data;
    }

    /// <summary>
    /// Matches level and difficulty, skips null entries, and returns the matching stages in sheet
    /// order as a new array.
    /// </summary>
    public PersistentLevelData[] GetAllStagesInLevel(int levelNum, int difficultyNum = 0)
    {
        m_getAllStagesCache.Clear();

        for (int i = 0; i < persistentLevelDatas.Length; ++i)
        {
            var data = persistentLevelDatas[i];

            if (data == null)
            {
                continue;
            }

            bool levelMatch = data.LevelNumber == levelNum;
            bool difficultyMatch = data.DifficultyNumber == difficultyNum;

            if (levelMatch && difficultyMatch)
            {
                m_getAllStagesCache.Add(persistentLevelDatas[i]);
            }
        }

        return m_getAllStagesCache.ToArray();
    }

    /// <summary>
    /// Team 0 uses player 1's race color and team 1 uses player 2's, switching to the alternate
    /// shade when both races match; for example, Elf against Elf gives team 1 elfColorAlt. Any
    /// other team id gets the neutral color.
    /// </summary>
    public Color GetTeamColor(int teamId, PersistentLevelData persistentLevelData)
    {
        switch (teamId)
        {
            case 0:
                return GetRaceColor(persistentLevelData.player1Race);
            case 1:
                var alternateColor = persistentLevelData.player1Race == persistentLevelData.player2Race;
                return GetRaceColor(persistentLevelData.player2Race, alternateColor);
            default:
                return GetRaceColor(RaceType.None);
        }
    }

    /// <summary>
    /// Races other than Human, Elf and Rock, including None, ignore the alternate flag and return
    /// neutralColor.
    /// </summary>
    public Color GetRaceColor(RaceType race, bool alternate = false)
    {
        switch (race)
        {
            case RaceType.Human:
                return alternate ? m_globalData.humanColorAlt : m_globalData.humanColor;
            case RaceType.Elf:
                return alternate ? m_globalData.elfColorAlt : m_globalData.elfColor;
            case RaceType.Rock:
                return alternate ? m_globalData.rockColorAlt : m_globalData.rockColor;
            default:
                return m_globalData.neutralColor;
        }
    }

    /// <summary>
    /// Only the listed unit types have icons; any other entity type throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public string GetUnitIcon(EntityType type)
    {
        switch (type)
        {
            case EntityType.ElfBear:
                return m_globalData.elfBearIconSpriteName;
            case EntityType.ElfMelee:
                return m_globalData.elfMeleeIconSpriteName;
            case EntityType.ElfRanged:
                return m_globalData.elfRangedIconSpriteName;
            case EntityType.ElfMage:
                return m_globalData.elfMageIconSpriteName;
            case EntityType.ElfTreeman:
                return m_globalData.elfTreeManIconSpriteName;
            case EntityType.RockMelee:
                return m_globalData.rockMeleeIconSpriteName;
            case EntityType.RockKamikaze:
                return m_globalData.rockKamikazeIconSpriteName;
            case EntityType.RockRanged:
                return m_globalData.rockRangedIconSpriteName;
            case EntityType.RockTank:
                return m_globalData.rockTankIconSpriteName;
            case EntityType.RockGeomancer:
                return m_globalData.rockGeomancerIconSpriteName;
            default:
                throw new ArgumentOutOfRangeException("type");
        }
    }

    /// <summary>
    /// Ranged and magic units get their own sprite names; every other entity type, towers included,
    /// gets the melee name.
    /// </summary>
    public string GetDamageTypeIconFromEntityType(EntityType type)
    {
        switch (type)
        {
            case EntityType.ElfRanged:
            case EntityType.RockRanged:
                return "hud_ab_ap_ranged";
            case EntityType.ElfMage:
            case EntityType.RockGeomancer:
                return "hud_ab_ap_magic";

            default:
                return "hud_ab_ap_melee";
        }
    }

    /// <summary>
    /// None shares the melee icon; values outside the named cases throw.
    /// </summary>
    public string GetDamageTypeIcon(DamageType type)
    {
        switch (type)
        {
            case DamageType.Melee:
                return m_globalData.meleeIconSpriteName;
            case DamageType.Ranged:
                return m_globalData.rangedIconSpriteName;
            case DamageType.Magic:
                return m_globalData.magicIconSpriteName;
            case DamageType.None:
                return m_globalData.meleeIconSpriteName;
            default:
                throw new ArgumentOutOfRangeException("type");
        }
    }
    
    /// <summary>
    /// The three types form a cycle in which each beats the next: Melee beats Ranged, Ranged beats
    /// Magic and Magic beats Melee. None maps to itself.
    /// </summary>
    public DamageType GetDamageTypeStrength(DamageType unitToFindStrenghtOf)
    {
        switch (unitToFindStrenghtOf)
        {
            case DamageType.Melee:
                return DamageType.Ranged;
            case DamageType.Ranged:
                return DamageType.Magic;
            case DamageType.Magic:
                return DamageType.Melee;
            case DamageType.None:
                return DamageType.None;
        }

        throw new ArgumentOutOfRangeException("type");
    }

    public string GetDamageTypeIconStrength(DamageType unitToFindStrenghtOf)
    {
        return GetDamageTypeIcon(GetDamageTypeStrength(unitToFindStrenghtOf));
    }

    /// <summary>
    /// The inverse of GetDamageTypeStrength, so GetDamageTypeStrength(GetDamageTypeWeakness(x))
    /// returns x for every named case; for example, Melee is weak to Magic and Magic beats Melee.
    /// </summary>
    public DamageType GetDamageTypeWeakness(DamageType unitToFindWeaknessOf)
    {
        switch (unitToFindWeaknessOf)
        {
            case DamageType.Melee:
                return DamageType.Magic;
            case DamageType.Ranged:
                return DamageType.Melee;
            case DamageType.Magic:
                return DamageType.Ranged;
            case DamageType.None:
                return DamageType.None;
        }

        throw new ArgumentOutOfRangeException("type");
    }

    public string GetDamageTypeIconWeakness(DamageType unitToFindWeaknessOf)
    {
        return GetDamageTypeIcon(GetDamageTypeWeakness(unitToFindWeaknessOf));
    }

    /// <summary>
    /// Returns fixed sprite names that follow the same cycle as GetDamageTypeStrength, rather than
    /// the names in the global data.
    /// </summary>
    public string GetDamageTypeStrongAgainst(DamageType unitToFindStrengthOf)
    {

        switch (unitToFindStrengthOf)
        {
            case DamageType.Melee:
                return "hud_ab_ap_ranged";
            case DamageType.Ranged:
                return "hud_ab_ap_magic";
            case DamageType.Magic:
                return "hud_ab_ap_melee";
            case DamageType.None:
                return "hud_ab_ap_melee";
        }

        throw new ArgumentOutOfRangeException("type");
    }
    
    /// <summary>
    /// Fixed-name counterpart of GetDamageTypeWeakness; None gives the melee name.
    /// </summary>
    public string GetDamageTypeWeakAgainst(DamageType unitToFindWeaknessOf)
    {

        switch (unitToFindWeaknessOf)
        {
            case DamageType.Melee:
                return "hud_ab_ap_magic";
            case DamageType.Ranged:
                return "hud_ab_ap_melee";
            case DamageType.Magic:
                return "hud_ab_ap_ranged";
            case DamageType.None:
                return "hud_ab_ap_melee";
        }

        throw new ArgumentOutOfRangeException("type");
    }

    public string GetMiniMapDamageTypeIcon(DamageType type)
    {
        switch (type)
        {
            case DamageType.Melee:
                return "hud_ab_ap_melee";
            case DamageType.Ranged:
                return "hud_ab_ap_ranged";
            case DamageType.Magic:
                return "hud_ab_ap_magic";
            case DamageType.None:
                return "hud_ab_ap_melee";
            default:
                throw new ArgumentOutOfRangeException("type");
        }
    }

    /// <summary>
    /// Builds the name from a race base plus "_S", then adds "_MASK" when asked. For example, Elf
    /// with getMaskInstead gives "hud_mmc_ElfHPbar_S_MASK", while Human and None use the
    /// "YourHPbar" base.
    /// </summary>
    public string GetEnemyCastleHealthIcon(RaceType type, bool getMaskInstead = false)
    {
        string iconStr = "hud_mmc_YourHPbar";

        switch (type)
        {
            case RaceType.Rock:
                iconStr = "hud_mmc_RockHPbar";
                break;
            case RaceType.Elf:
                iconStr = "hud_mmc_ElfHPbar";
                break;
            default:
                iconStr = "hud_mmc_YourHPbar";
                break;
        }

        iconStr += "_S";

        if (getMaskInstead)
        {
            iconStr += "_MASK";
        }

        return iconStr;
    }

    public float GetAggroPriority(EntityType type1, EntityType type2)
    {
        // Row is the first type and column is the second, so the table need not be symmetric;
        // indexes outside the parsed matrix throw.
        return m_entityPriortyValues[(int)type1, (int)type2];
    }

    public float GetWeaknessValue(DamageType type1, DamageType type2)
    {
        return m_damageTypeWeaknessValues[(int) type1, (int) type2];
    }

    public void GetEntitySharedData<T>(EntityType entityType, out T data) where T : class, new()
    {
        // Returns the cached shared instance for this entity row and type T, reading and caching
        // it on first use.
        var entry = GetEntityTypeString(entityType);
        GetDataFromCache(entry, m_entityLocalCache, m_entityTypeData, out data);
    }

    // applies local modifications over shared data
    public void GetEntityLocalData<T>(EntityType entityType, T localData, LocalDataParams fieldParams) where T : class, new()
    {
        // Copies each public field of the shared object into localData, which must be a T, passing
        // float and int fields through buffs and difficulty clamps taken from fieldParams.
        m_allDataParams.entryName = GetEntityTypeString(entityType);
        m_allDataParams.fieldParams = fieldParams;
        m_allDataParams.localData = localData;
        GetAllData<T>(m_allDataParams, m_entityLocalCache, m_entityTypeData);
        // Clearing drops the references to the caller's objects held in the reused carrier.
        m_allDataParams.Clear();
    }

    public T[] GetAllEntityData<T>() where T : class, new()
    {
        // Builds a new T for every entity row without the object cache, though clamp ranges are
        // still registered.
        return GetAllData<T>(m_entityTypeData);
    }

    // savior table
    public void GetSaviorSharedData<T>(SaviorType type, out T data) where T : class, new()
    {
        // Savior counterpart of GetEntitySharedData. It needs GetEnumData to have run, since
        // GetSaviorTypeString does not fill the names.
        var entry = GetSaviorTypeString(type);
        GetDataFromCache(entry, m_saviorLocalCache, m_saviorTypeData, out data);
    }

    public void GetSaviorLocalData<T>(SaviorType type, T localData, LocalDataParams fieldParams) where T : class, new()
    {
        m_allDataParams.entryName = GetSaviorTypeString(type);
        m_allDataParams.fieldParams = fieldParams;
        m_allDataParams.localData = localData;
        GetAllData<T>(m_allDataParams, m_saviorLocalCache, m_saviorTypeData);
        m_allDataParams.Clear();
    }

    public T[] GetAllSaviorData<T>() where T : class, new()
    {
        return GetAllData<T>(m_saviorTypeData);
    }

    // ai table
    public void GetAiData<T>(string brainType, out T data) where T : class, new()
    {
        var brain = brainType;

        // specialized get data, not cached
        data = new T();
        // Fills a new object from the brain sheet row on every call; no cache and no difficulty
        // clamps are involved.
        m_brainTypeData.FillObject(brain, data, false);
    }

    /// <summary>
    /// Returns the average power of the holder's current buffs that affect this field, or 1 when
    /// there is no holder or no such buff. For example, matching powers 1.5 and 0.9 give 1.2. Only
    /// the first numCurrBuffs entries are read.
    /// </summary>
    public float GetBuffFieldEffect(EntityBuffHolder holder, string field)
    {
        if (holder == null)
        {
            return 1f;
        }

        int effectCount = 0;
        float totalValue = 0f;

        for (int i = 0; i < holder.numCurrBuffs; ++i)
        {
            var buffData = holder.currBuffs[i];

            if (IsFieldEffectedBy(buffData.buffType, field))
            {
                totalValue += buffData.buffPower;
                effectCount++;
            }
        }

        if (effectCount == 0)
        {
            return 1f;
        }

        return totalValue / effectCount;
    }

    /// <summary>
    /// Returns the raw cell text for an entity row and column, or null when either is missing; both
    /// names are matched ignoring case.
    /// </summary>
    public string GetEntityEntry(EntityType entityType, string columnName)
    {
        var entry = GetEntityTypeString(entityType);
        return GetEntryColumnValue(m_entityTypeData, entry, columnName);
    }

    public string GetSaviorEntry(SaviorType saviorType, string columnName)
    {
        var entry = GetSaviorTypeString(saviorType);
        return GetEntryColumnValue(m_saviorTypeData, entry, columnName);
    }

    string GetEntryColumnValue(SpreadsheetData sheetData, string row, string col)
    {
        var rowID = Utils.FindIndexIgnoreCase(sheetData.rowEntries, row);
        var columnID = Utils.FindIndexIgnoreCase(sheetData.colEntries, col);

        if (rowID == -1)
        {
            return null;
        }

        if (columnID == -1)
        {
            return null;
        }

        return sheetData.dataEntries[rowID, columnID];
    }

    /// <summary>
    /// True when the field's bitmask has this buff's bit set; fields absent from the buff table are
    /// affected by no buff.
    /// </summary>
    bool IsFieldEffectedBy(BuffType buffType, string field)
    {
        int buffEffectedCache;
        var found = m_buffEffectedCache.TryGetValue(field, out buffEffectedCache);

        if (found)
        {
            var buffIndex = 1 << (int)buffType;
            return (buffEffectedCache & buffIndex) != 0;
        }

        return false;
    }

    /// <summary>
    /// The shared object is fetched first, which also registers its clamp ranges; then every public
    /// field of T is copied onto localData.
    /// </summary>
    void GetAllData<T>(AllDataParams allDataParams, Dictionary<string, object> cache, SpreadsheetData sheet) where T : class, new()
    {
        T sharedData;
        GetDataFromCache(allDataParams.entryName, cache, sheet, out sharedData);
        allDataParams.sharedData = sharedData;

        var typeOf = typeof(T);

        // get matching fields
        var fieldArray = GetTypeFieldFromCache(typeOf);

        for (int i = 0; i < fieldArray.Length; ++i)
        {
            allDataParams.fieldInfo = fieldArray[i];
            GetDataForAll(allDataParams);
        }
    }

    /// <summary>
    /// Copies one field from the shared object to the local one. Numbers are adjusted and
    /// everything else is copied as is, so reference-type fields end up pointing at the same
    /// objects as the shared copy.
    /// </summary>
    void GetDataForAll(AllDataParams allDataParams)
    {
        var sharedData = allDataParams.sharedData;
        var fieldInfo = allDataParams.fieldInfo;
        var curValue = fieldInfo.GetValue(sharedData);

        // apply buffs and clamps to numbers
        var curType = fieldInfo.FieldType;

        if (curType == typeof(float))
        {
            var localF = (float)curValue;

            localF = ApplyBuffs(localF, allDataParams);
            fieldInfo.SetValue(allDataParams.localData, localF);
        }
        else if (curType == typeof(int))
        {
            var localF = (int)curValue;

            // The cast truncates toward zero; for example, 10 with a 1.25 buff gives 12.5 and
            // stores 12.
            localF = (int)ApplyBuffs(localF, allDataParams);
            fieldInfo.SetValue(allDataParams.localData, localF);
        }
        else
        {
            fieldInfo.SetValue(allDataParams.localData, curValue);
        }
    }

    /// <summary>
    /// Scales the value by the averaged buff power for this field name, then clamps it for the
    /// difficulty under the key entryName plus field name; for example, "ElfMelee" with field
    /// "bulletPower" gives "ElfMeleebulletPower".
    /// </summary>
    float ApplyBuffs(float valueToBuff, AllDataParams allDataParams)
    {
        var curFieldName = allDataParams.fieldInfo.Name;

        var tempF = 1f;

        valueToBuff *= tempF;

        var buffEffect = GetBuffFieldEffect(allDataParams.fieldParams.currBuffs, curFieldName);

        valueToBuff *= buffEffect;

        // clamp result 
        var outputF = ApplyClampToData(
            valueToBuff,
            allDataParams.entryName + curFieldName,
            allDataParams.fieldParams.difficulty
            );

        return outputF;
    }

    /// <summary>
    /// SinglePlayer, any difficulty without a case, and keys with no registered range all return
    /// the value unchanged; for example, 150 with an Easy range of (10, 120) returns 120. Ranges
    /// are only registered for float fields, so an int field is clamped only when a range exists
    /// under the same key.
    /// </summary>
    protected float ApplyClampToData(float valueToClamp, string entryName, DifficultyType type)
    {
        {
            if (type == DifficultyType.SinglePlayer)
            {
                return valueToClamp;
            }

            DifficultyDataClamp difficultyData;

            if (m_difficultyClampData.TryGetValue(entryName, out difficultyData))
            {
                switch (type)
                {
                    case DifficultyType.Easy:
                        return Mathf.Clamp(valueToClamp, difficultyData.easyClamp.x, difficultyData.easyClamp.y);
                    case DifficultyType.Med:
                        return Mathf.Clamp(valueToClamp, difficultyData.mediumClamp.x, difficultyData.mediumClamp.y);
                    case DifficultyType.Hard:
                        return Mathf.Clamp(valueToClamp, difficultyData.hardClamp.x, difficultyData.hardClamp.y);
                }
            }
        }

        return valueToClamp;
    }

    protected FieldInfo[] GetTypeFieldFromCache(Type type)
    {
        var typeName = type.ToString();

        FieldInfo[] fields;
        if (m_typeFieldCache.TryGetValue(typeName, out fields))
        {
            return fields;
        }

        // Only public instance fields are used, so properties and non-public fields are never
        // copied or clamped.
        fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
        m_typeFieldCache.Add(typeName, fields);

        return fields;
    }

    protected T[] GetAllData<T>(SpreadsheetData sheet) where T : class, new()
    {
        // Fills a fresh T per row in sheet order, bypassing the object cache.
        var allData = new T[sheet.rowEntries.Length];

        for (int i = 0; i < sheet.rowEntries.Length; ++i)
        {
            var entryStr = sheet.rowEntries[i];
            var data = new T();

            GetDataFromSpreadsheet(entryStr, sheet, data);
            allData[i] = data;
        }

        return allData;
    }

    /// <summary>
    /// The key joins row name and type name, so one row read as two types is cached as two objects.
    /// On a hit, the stored object is cast with as, which gives null if it is not a T.
    /// </summary>
    protected void GetDataFromCache<T>(string entryStr, Dictionary<string, object> cache, SpreadsheetData sheet, out T data) where T : class, new()
    {
        var tName = typeof(T).ToString();
        var key = entryStr + tName;

        object o;
        if (cache.TryGetValue(key, out o))
        {
            data = o as T;
        }
        else
        {
            data = new T();
            GetDataFromSpreadsheet(entryStr, sheet, data);
            cache.Add(key, data);
        }
    }

    protected void GetDataFromSpreadsheet(string entryStr, SpreadsheetData sheet, object data)
    {
        // read the file to fill out parameters
        sheet.FillObject(entryStr, data, false);
        // Clamp ranges are read right after each fill, so every object read from a sheet registers
        // its float fields' ranges before buffs are applied.
        GetDifficultyClampsFromSpreadsheet(entryStr, sheet, data);
    }

    protected void GetDifficultyClampsFromSpreadsheet(string entryStr, SpreadsheetData sheet, object data)
    {
        // Uses the runtime type of data rather than a cached field list, and finds the row
        // ignoring case; a missing row is only logged.
        var strType = Utils.FindIndexIgnoreCase(sheet.rowEntries, entryStr);
        var xValue = strType;
        const int xValueNotFound = -1;

        // sanity check
        if (xValue == xValueNotFound)
        {
            Debug.Log(entryStr + " Entity Type not found in Sheet: " + sheet.file);
            return;
        }

        // try and fetch clamps
        var fields = data.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);

        for (int i = 0; i < fields.Length; ++i)
        {
            var fieldInfo = fields[i];
            TryGetDifficultyClampForField(xValue, sheet, fieldInfo);
        }
    }

    /// <summary>
    /// Registers a clamp for a float field when its row has at least one difficulty column; for
    /// example, field "bulletPower" looks in "bulletPowerEasyVal", "bulletPowerMedVal" and
    /// "bulletPowerHardVal". The first registration for a key wins, and a difficulty without a
    /// value gets (float.MinValue, float.MaxValue), which leaves values unchanged.
    /// </summary>
    private void TryGetDifficultyClampForField(int xValue, SpreadsheetData sheet, FieldInfo fieldInfo)
    {
        var type = fieldInfo.FieldType;

        if (type != typeof(float))
        {
            return;
        }

        var entryStr = sheet.rowEntries[xValue] + fieldInfo.Name;

        if (m_difficultyClampData.ContainsKey(entryStr))
        {
            return;
        }

        Vector2 difficultyEasyClamp;
        Vector2 difficultyMediumClamp;
        Vector2 difficultyHardClamp;
        var foundEasy = TryGetFieldDifficultyClamp(xValue, fieldInfo.Name + m_easyExt, sheet, out difficultyEasyClamp);
        var foundMed = TryGetFieldDifficultyClamp(xValue, fieldInfo.Name + m_mediumExt, sheet, out difficultyMediumClamp);
        var foundHard = TryGetFieldDifficultyClamp(xValue, fieldInfo.Name + m_hardExt, sheet, out difficultyHardClamp);

        var foundAValue = foundEasy || foundMed || foundHard;

        if (!foundAValue)
        {
            return;
        }

        var noClamp = new Vector2(float.MinValue, float.MaxValue);
        var newDifficultyData = new DifficultyDataClamp
        {
            easyClamp = foundEasy ? difficultyEasyClamp : noClamp,
            mediumClamp = foundMed ? difficultyMediumClamp : noClamp,
            hardClamp = foundHard ? difficultyHardClamp : noClamp
        };

        m_difficultyClampData.Add(entryStr, newDifficultyData);
    }

    /// <summary>
    /// The clamp (min, max) a row gives in a difficulty column such as "bulletPowerEasyVal", if it has that column and a value in it.
    /// </summary>
    private static bool TryGetFieldDifficultyClamp(int row, string columnName, SpreadsheetData sheet, out Vector2 clamp)
    {
        clamp = Vector2.zero;
        var column = Utils.FindIndexIgnoreCase(sheet.colEntries, columnName);
        // The && stops a missing column's -1 from being used as an index.
        return column != -1 && UtilsParse.Vector2TryParse(sheet.dataEntries[row, column], out clamp);
    }

    /// <summary>
    /// Parse hook for two list field types: it builds entity or savior lists from the cell using
    /// the enum name arrays and returns false for every other field type, leaving it unhandled.
    /// </summary>
    protected static bool TryParseStringExtras(object obj, FieldInfo field, string strToParse, string errorId)
    {
        var handled = false;
        var fieldType = field.FieldType;

        if (fieldType == typeof(PlayableEntitiesList))
        {
            var entitiesList = PlayableEntitiesList.Parse(strToParse, s_entityNames);
            field.SetValue(obj, entitiesList);
            handled = true;
        }
        else if (fieldType == typeof(PlayableSaviorsList))
        {
            var saviorsList = PlayableSaviorsList.Parse(strToParse, s_saviorNames);
            field.SetValue(obj, saviorsList);
            handled = true;
        }

        return handled;
    }

    /// <summary>
    /// Carries the arguments of one local data fill, so the per-field steps need only one
    /// parameter; fieldInfo changes per field while the rest stay fixed for the call.
    /// </summary>
    private class AllDataParams
    {
        public LocalDataParams fieldParams;
        public string entryName;
        public object localData;
        public object sharedData;
        public FieldInfo fieldInfo;

        public void Clear()
        {
            fieldParams = null;
            entryName = null;
            localData = null;
            sharedData = null;
            fieldInfo = null;
        }
    }
}
