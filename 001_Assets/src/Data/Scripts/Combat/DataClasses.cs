using UnityEngine;
using System.Collections.Generic;

public class GenericEntityData
{
    public EntityType           entityType;
    public DamageType           damageType;
    public int                  cost;
}

public class UiEntityData
{
    public string               iconSpawnSpriteName;
}

public class EntityPrefabData
{
    public int                  playerId;
    public GameObject           prefab;
    public EntityType           type;
    public DamageType           damageType;
    public float                cost;
    /// <summary>
    /// Defaults to a single spawn per deployment.
    /// </summary>
    public int                  numberToSpawn = 1;
    public string               iconSpawnSpriteName;
}

public class TeamSaviorInfo : SelectedSaviorInfo
{
    public bool                 needsGroundPosition;
    public SaviorEffectType     effectType;                         // Includes the functions an Effect Savior can perform (e.g. stun, sleep, damage, heal)
    public SaviorDeploymentType deploymentType;
    public string               saviorSpriteName;
    public string               targetReticleName;
    public string               saviorCatalogName;
    public float                timeBetweenTargetDeploy;
    /// <summary>
    /// Zero by default, so there is no wait before reuse unless it is set.
    /// </summary>
    public float                saviorReuseTime = 0f;
}

[System.Serializable]
public class BattlePrefabs
{
    public GameObject   criticalHitMessagePrefab;   // The prefab for the message above a unit's head when it does a critical hit
    public GameObject   missedHitMessagePrefab;     // The prefab for the message above a unit's head when it misses an attack
    public GameObject   dodgedHitMessagePrefab;     // The prefab for the message above a unit's head when it dodges an attack
    public GameObject   towerAttack;                // The prefab to spawn when a tower attacks a unit
    public GameObject   prefabDirectionIndicator;   // The prefab for the arrow indicating the direction the player is spawning units
    public GameObject   saviorTargetReticle;        // The prefab for the target marker shown when a savior requires a ground press
    public GameObject   spawnPointPrefab;           // The prefab to spawn when a user clicks to spawn units
    public GameObject   aiBrainPrefab;              // Prefab for AI logic controller
    public GameObject   unitSpawnEffect;            // Prefab to spawn when a unit is deployed
    public GameObject   rallyMarkerPrefab;          // Rally Marker prefab
}

[System.Serializable]
public class BattleResources
{
    [ResourcePath(Paths.BATTLE, Layers.GAMEPLAY)]
    public string               elfCastleLeft;             // Path to the left side elf castle in game

    [ResourcePath(Paths.BATTLE, Layers.GAMEPLAY)]
    public string               elfCastleRight;            // Path to the right side elf castle in game

    [ResourcePath(Paths.BATTLE, Layers.GAMEPLAY)]
    public string               humanCastleLeft;           // Path to the left side human castle in game

    [ResourcePath(Paths.BATTLE, Layers.GAMEPLAY)]
    public string               humanCastleRight;          // Path to the right side human castle in game

    [ResourcePath(Paths.BATTLE, Layers.GAMEPLAY)]
    public string               rockCastleLeft;            // Path to the left side rock castle in game

    [ResourcePath(Paths.BATTLE, Layers.GAMEPLAY)]
    public string               rockCastleRight;           // Path to the right side rock castle in game
}

public class PlayerBattleData
{
    public int                          playerId;               // Id of the player
    public bool                         isAi;
    public int                          teamId;                 // Which team the player is on (could make team able to hold more than a single player)
    public CastleController             castleController;       // A link to the player castle
    public SpawnController              spawnController;
    public List<EntityPrefabData>       entityPrefabs;
    public AiBrain                      brain;              // Ai that controls when this player chooses to spawn units
}

public class PlayerBattleStats
{
    public int                  totalUnitsDeployed;         // The number of total units the player spawned (resets at start of each level)
    public int                  totalUnitsLost;             // The number of player units killed during the level
    public int                  meleeUnitsDeployed;         // The number of total melee units the player spawned (resets at start of each level)
    public int                  meleeUnitsLost;             // The number of player melee units killed during the level
    public int                  rangedUnitsDeployed;        // The number of total ranged units the player spawned (resets at start of each level)
    public int                  rangedUnitsLost;            // The number of player ranged units killed during the level
    public int                  magicUnitsDeployed;         // The number of total magic units the player spawned (resets at start of each level)
    public int                  magicUnitsLost;             // The number of player magic units killed during the level
    public int                  totalSaviorsUsed;
    public int                  freeSaviorsUsed;
    public int                  paidSaviorsUsed;
    public int                  enemyUnitsDeployed;
    public int                  enemyUnitsKilled;
    /// <summary>
    /// Gives 0 rather than dividing by zero when no units were lost. For example, 6 kills with 3
    /// lost gives 2.
    /// </summary>
    public float                KillDeathRatio              { get { return totalUnitsLost == 0 ? 0f : ((float)enemyUnitsKilled / (float)totalUnitsLost); } }
    /// <summary>
    /// The unit percents are fractions from 0 to 1, not 0 to 100. For example, 3 melee out of 12
    /// deployed gives 0.25. Each returns 0 when nothing has been deployed.
    /// </summary>
    public float                PlayerMeleeUnitPercent      { get { return totalUnitsDeployed == 0 ? 0f : ((float)meleeUnitsDeployed / (float)totalUnitsDeployed); } }
    public float                PlayerRangedUnitPercent     { get { return totalUnitsDeployed == 0 ? 0f : ((float)rangedUnitsDeployed / (float)totalUnitsDeployed); } }
    public float                PlayerMagicUnitPercent      { get { return totalUnitsDeployed == 0 ? 0f : ((float)magicUnitsDeployed / (float)totalUnitsDeployed); } }
    /// <summary>
    /// Ranged plus magic over total, so it equals the ranged and magic percents added together.
    /// </summary>
    public float                PlayerNonMeleeUnitPercent   { get { return totalUnitsDeployed == 0 ? 0f : ((float)(magicUnitsDeployed + rangedUnitsDeployed) / (float)totalUnitsDeployed); } }
}

public class TeamData
{
    public int                  playerOnTeam;
    public int                  teamId;                     // Id number of this team
    public bool                 pathBackwards;
    public float                towerCaptureRate = 0.02f;   // The number the capture number is incremented by on each capture tick
    public int                  gold;
    public int                  goldPerTick;                // The amount of gold to award every gold award interval
    public int                  unitCount;                  // Number of units currently owned by the team
    public int                  unitCap;                    // The maximum number of units allowed
    /// <summary>
    /// Fixed at 144 slots, so an index of 144 or more throws.
    /// </summary>
    public int[]                unitCounts                  = new int[144];   // The number of each unit type currently on the battlefield
    public RaceType             race;                       // The race of the team
    public List<EntityType>     allowedUnits                = new List<EntityType>();  // List of unit types the player can access
    public List<SaviorType>     allowedSaviors              = new List<SaviorType>(); // List of savior the player can access
    public Color                teamColor;
    public DifficultyType       difficulty;
    public bool                 canDodge                    = true;
    public bool                 canMiss                     = true;
    public bool                 canCrit                     = true;
    public List<int>            playerIds;
    public List<EntityMovement> units;                      // Units currently on the battlefield
    public List<EntityTower>    towers;                     // Towers currently owned by team
    public TeamSaviorInfo[]     availableSaviors;
    public float                timeBetweenAnySaviorUse;
    public Layer                unitLayer;
    public Layer                towerLayer;
    public Layer                castleLayer;
}

/// <summary>
/// Holds a spreadsheet of multipliers whose rows are keyed by time and whose columns are keyed by
/// variable name, and tracks which row applies now.
/// </summary>
public class BattleTimeTuning
{
    private int                 currRow = 0;
    private ParsedSpreadsheetData<int, string, float>   tuneData;

    public          void                SetupIntervalValues(TextAsset intervalFile)
    {
        ParsedSpreadsheetData<int, string, float>.TryParseParams tryParseParams = ParsedSpreadsheetData<int, string, float>.TryParseParams.Create(
            new TryParse<int>(int.TryParse),
            new TryParse<string>(UtilsParse.StringTryParse),
            new TryParse<float>(UtilsParse.FloatTryParse));

        // Rows are keyed by int, columns by string, and cells hold floats, matching the three
        // parsers above.
        tuneData = ParsedSpreadsheetData<int, string, float>.TryParseCsvAsset(intervalFile, tryParseParams);
    }

    public          float               GetVarableMod(string varStr)
    {
        // Column headers are matched regardless of case.
        int idx = Utils.FindIndexIgnoreCase(tuneData.colEntries, varStr);

        // A variable with no column gives a multiplier of 1, so it goes untouned rather than
        // failing.
        if (idx == -1)
        {
            return 1.0f;
        }

        // Reads from the row chosen by the last SetTime call, or row 0 after Reset.
        return tuneData.dataEntries[currRow, idx];
    }

    public          void                SetTime(float time)
    {
        int[] rowEntries = tuneData.rowEntries;
        // Scans forward only, starting after the current row, so the row never moves back to an
        // earlier time; Reset is the only way back to row 0. There is no break, so it settles on
        // the last later row whose key is below the time. With row keys 0, 30 and 60 and a time of
        // 45, it lands on the row keyed 30.
        for (int a = currRow + 1; a < rowEntries.Length; a++)
        {
            // Row keys are the parsed integer first column, treated here as times in the same unit
            // as the value passed in.
            float targetTime = rowEntries[a];
            // Strictly less than, so a time equal to a row's key stays on the previous row until
            // it has passed.
            if (targetTime < time)
            {
                currRow = a;
            }
        }
    }

    public          void                Reset()
    {
        currRow = 0;
    }
}
