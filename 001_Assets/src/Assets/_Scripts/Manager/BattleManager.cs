/*
 * Holds the battle's shared state and the query and rule methods that the rest of the game calls
 * during a fight. Teams and players live in two arrays, indexed by team id and by player id.
 * Player records carry their team id, so most lookups go from player to team through
 * GetPlayerTeamData. Spending checks read the gold and unit counters that the command handlers
 * keep current. The data getters forward to PersistentDataManager and add difficulty and buffs for
 * local data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DarkTonic.MasterAudio;

public partial class BattleManager : InitializationSingleton<BattleManager>
{
  /// <summary>
  /// Two teams are assumed throughout: enemy lookups and the winner choice flip between 0 and 1.
  /// </summary>
  private const int NumTeams = 2;

  /// <summary>
  /// Thresholds read by SetLossSuggestion; the percent values are fractions of 1.
  /// </summary>
  public int tooMuchGoldOnLoss = 600;
  public int enoughGraviteToSpend = 50;
  public int tooLittleGravite = 5;
  public float tooFewMeleeUnitsPercent = 0.2f;
  public float tooFewRangedPercent = 0.3f;
  public float tooFewMagicPercent = 0.3f;
  public int tooFewSaviorsUsed = 1;
  public int tooFewPaidSaviorsUsed = 1;
  public float badKillDeathRatio = 0.3f;

  /// <summary>
  /// PlayerRateManager adds changeIncomeAmount to every team's goldPerTick once every
  /// changeIncomeRate seconds.
  /// </summary>
  public float changeIncomeRate;
  public int changeIncomeAmount;
  public int goldPayout;

  /// <summary>
  /// The speed that SetPaused(false) restores; SetupInitialData and OnBattleEnd set it to 1.
  /// </summary>
  public float currentTimeScale;
  public bool skipIntroSequence;

  public BattlePrefabs battlePrefabs;
  public BattleResources battleResources;

  bool stageLoaded = false;
  int timesStageBeaten = 0;

  public bool useOverrideWaves;

  public string stagePrefab;
  UnityEngine.Object stageObject;
  /// <summary>
  /// Lets CanPlayerAfford send a single CantAfford command per run of failed checks.
  /// </summary>
  bool cantAffordSent;
  /// <summary>
  /// False when the stage was loaded from a prefab, which turns on rail setup and the UI player's
  /// own unit and savior choices.
  /// </summary>
  bool stageInScene = true;

  BattleOverrideSettings overrideSettings;
  WavesControllerOverride wavesOverride;

  public TextAsset battleTuningAsset;

  BattleTimeTuning timeTuning = new BattleTimeTuning();

  LevelResultsData levelResults;

  /// <summary>
  /// Scratch arrays handed out by the static getters; every caller gets the same instances.
  /// </summary>
  CircleCollision[] overlapCircles = new CircleCollision[300];
  CircleClump[] clumpDetect = new CircleClump[10];

  /// <summary>
  /// The local player's id and team id, compared with command payloads to tell the UI side from the
  /// opponent.
  /// </summary>
  public static int uiPlayerId = 0;
  public static int uiTeamId   = 0;

  public float battleMusicFadeTime;
  public string musicPlayList      = "ArenaPlayList";
  public string victoryStinger     = "TriumphStinger";
  public string defeatStinger      = "DefeatStinger";

  // Reason the player lost the battle
  public BattleLoseReason loseReason;
  public BattleLoseSuggestion loseSuggestion;
  /// <summary>
  /// Tally filled by the handlers and read by Log and SetLossSuggestion.
  /// </summary>
  PlayerBattleStats battleStats = new PlayerBattleStats();

  // initial data
  PersistentLevelData persistentLevelData;

  GenericBattleData genericBattleData;

  // time data
  public float battleTimeLimit;

  // spawn target highlight info
  GameObject rallyMarker;

  // battle camera
  CameraRailMovement battleCamera;

  // tower spawn map
  TowerFoundationMap towerMap;

  // money accumulation
  float payTimer;
  /// <summary>
  /// Set by Paycheck each time it pays, and 0 until the first payment.
  /// </summary>
  float payInterval;

  // battle timer
  public static bool battleGoing    = false;
  /// <summary>
  /// Seconds of scaled time since BattleStart; ManageTimer resets it to 0.
  /// </summary>
  float battleTime = 0;
  public float CurrentBattleTime
  {
    get { return battleTime; }
  }

  // team data
  TeamData[]      teams;
  PlayerBattleData[] players;
  int playerCount;             // number of players on all teams

  /// <summary>
  /// Counts IntroEnd commands; the second one moves the game to ReadySetGoState.
  /// </summary>
  int introEndCount = 0;
  bool playerWon = false;

  /// <summary>
  /// A single instance is reused for every local data request, so each getter overwrites both of
  /// its fields before the call.
  /// </summary>
  LocalDataParams localDataParams = new LocalDataParams();

  /// <summary>
  /// Handle of the running NannyTimer, or null when none is running.
  /// </summary>
  Coroutine nannyCoroutine;

#region Targeting Stuff
  /// <summary>
  /// The first assignment spawns the marker from the pool at quarter scale, and later ones only
  /// move it. If the spawn returns null, an error is logged and the next assignment tries again.
  /// </summary>
  public Vector3 RallyMarker
  {
    set
    {
      if (rallyMarker == null)
      {
        rallyMarker = ObjectPool.Spawn(SingletonMonobehavior<BattleManager>.Instance.battlePrefabs.rallyMarkerPrefab, value);
        if (rallyMarker == null)
        {
          Debug.LogError("Instantiate of Rally Spawn Marker FAILED!");
          return;
        }
        rallyMarker.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
      }
      else
      {
        rallyMarker.transform.position = value;
      }
    }
  }
#endregion

#region API
  public bool IsSaboteurEnabled
  {
    get { return persistentLevelData.AllowSaboteurSpawn; }
  }

  /// <summary>
  /// Picks the left or right castle resource path for the race and loads it; races other than the
  /// three listed return null.
  /// </summary>
  public GameObject GetRaceCastlePrefab(RaceType race, bool isRightCastle)
  {
    string path;
    switch (race)
    {
      case RaceType.Elf:
        path = isRightCastle ? battleResources.elfCastleRight : battleResources.elfCastleLeft;
        break;
      case RaceType.Human:
        path = isRightCastle ? battleResources.humanCastleRight : battleResources.humanCastleLeft;
        break;
      case RaceType.Rock:
        path = isRightCastle ? battleResources.rockCastleRight : battleResources.rockCastleLeft;
        break;
      default:
        return null;
    }
    return Resources.Load<GameObject>(path);
  }

  /// <summary>
  /// The fraction of the pay period still to run, clamped to 0..1: 1.5 seconds left of a 4 second
  /// period gives 0.375.
  /// </summary>
  public float PercentageToNextPayCheck()
  {
    return Mathf.Clamp01( payTimer / payInterval );
  }

  /// <summary>
  /// Player 0 and player 1 may have their castle health replaced from the override level data
  /// before the castle is stored on the player.
  /// </summary>
  public void AssignPlayerCastle(int playerId, CastleController castle)
  {
    var levelOverride = overrideSettings.overridePersLevelData;
    if (playerId == 0 && levelOverride.Player1SetCastleHealth)
    {
      var health = castle.CastleEntity.GetComponent<EntityHealth>();
      if (health != null)
      {
        health.SetMaxHealth(levelOverride.Player1SetCastleHealthPoints, levelOverride.Player1SetCastleHealthMax);
      }
    }
    else if (playerId == 1 && levelOverride.Player2SetCastleHealth)
    {
      var health = castle.CastleEntity.GetComponent<EntityHealth>();
      if (health != null)
      {
        health.SetMaxHealth(levelOverride.Player2SetCastleHealthPoints, levelOverride.Player2SetCastleHealthMax);
      }
    }
    players[playerId].castleController = castle;
  }

  public int GetRandomGravitePayout()
  {
    return UnityEngine.Random.Range(persistentLevelData.MinGraviteReward, persistentLevelData.MaxGraviteReward);
  }

  /// <summary>
  /// Reads the modifier from the tuning data that ManageTimer advances every frame.
  /// </summary>
  public float GetVariableModer(string variableName)
  {
    return timeTuning.GetVarableMod(variableName);
  }

  internal float GetExperiencePayout()
  {
    return persistentLevelData.ExperiencePayout;
  }

  public int GetPlayerCount()
  {
    return playerCount;
  }

  public int GetTeamCount()
  {
    return NumTeams;
  }

  public List<EntityPrefabData> GetPlayerEntityPrefabs(int playerId)
  {
    return players[playerId].entityPrefabs;
  }

  /// <summary>
  /// Scans all the prefabs and returns the last one of the given type, or null if the player has
  /// none.
  /// </summary>
  public EntityPrefabData GetPlayerEntityPrefabData(int playerId, EntityType type)
  {
    var prefabs = players[playerId].entityPrefabs;
    EntityPrefabData ret = null;
    for (int i = 0; i < prefabs.Count; ++i) {
      var p = prefabs[i];
      if (p.type == type) {
        ret = p;
      }
    }
    return ret;
  }

  public List<SpawnTowerData> GetPlayerSpawnTowerData(int playerId)
  {
    return towerMap.GetSpawningData(playerId);
  }

  public CastleController GetPlayerCastle(int playerId)
  {
    return players[playerId].castleController;
  }

  /// <summary>
  /// Both castle health getters return 0 until a castle has been assigned.
  /// </summary>
  public float GetCastleCurrentHealth(int playerId)
  {
    return players[playerId].castleController != null ? players[playerId].castleController.CastleEntity.GetCurrentHealth() : 0;
  }

  public float GetCastleMaxHealth(int playerId)
  {
    return players[playerId].castleController != null ? players[playerId].castleController.CastleEntity.GetTotalHealth() : 0;
  }

  public CameraRailMovement GetBattleCamera()
  {
    return battleCamera;
  }

  public static CircleCollision[] GetOverlapCircleArray()
  {
    return SingletonMonobehavior<BattleManager>.Instance.overlapCircles;
  }

  public static CircleClump[] GetClumpDetectArray()
  {
    return SingletonMonobehavior<BattleManager>.Instance.clumpDetect;
  }

  /// <summary>
  /// Player ids map to teams through the player's teamId, so the players must be set up first.
  /// </summary>
  public TeamData GetPlayerTeamData(int playerId)
  {
    var teamId = players[playerId].teamId;
    return teams[teamId];
  }

  public TeamData GetPlayerEnemyTeamData(int playerId)
  {
    var teamId = GetPlayerEnemyTeamId(playerId);
    return teams[teamId];
  }

  public TeamData GetTeamData(int teamId)
  {
    return teams[teamId];
  }

  // brain
  public AiBrain GetPlayerBrain(int playerId)
  {
    var data = players[playerId];
    return data.brain;
  }

  // waves
  public string GetWaves()
  {
    Debug.Log("Using waves: " + persistentLevelData.stageDisplayName);
    return persistentLevelData.wavesData;
  }

  public WaveController GetWaveControllerFromOverride()
  {
    return wavesOverride.wavesController;
  }

  // turn on / off for debugging
  public void ToggleUnitSpawning(bool isSpawning)
  {
    players[0].brain.spawnUnits = isSpawning;
  }

  /// <summary>
  /// Flips between team 0 and team 1.
  /// </summary>
  public int GetPlayerEnemyTeamId(int playerId)
  {
    var teamId = players[playerId].teamId;
    var ret = teamId == 0 ? 1 : 0;
    return ret;
  }

  // spawn objects
  public List<EntityMovement> GetTeamUnits(int teamId)
  {
    return teams[teamId].units;
  }

  public List<EntityTower> GetTeamTowers(int teamId)
  {
    return teams[teamId].towers;
  }

  public bool CanSpawnUnit(int playerId, EntityType type)
  {
    var spawner = players[playerId].spawnController;
    return spawner.CanSpawnType(type);
  }

  public bool CanSpawnTower(int playerId, int foundationId, EntityType type)
  {
    var teamId = players[playerId].teamId;
    return towerMap.CanSpawn(teamId, type, foundationId);
  }

  public TowerFoundationMap GetTowerMap()
  {
    return towerMap;
  }

  // level settings
  public int GetCurrentLevelNumber()
  {
    return persistentLevelData.LevelNumber;
  }

  public int GetCurrentStageNumber()
  {
    return persistentLevelData.StageNumber;
  }

  public GenericBattleData GetBattleData()
  {
    return genericBattleData;
  }

  public RaceType GetPlayerRace(int playerId)
  {
    var teamRace = GetPlayerTeamData(playerId).race;
    return teamRace;
  }

  /// <summary>
  /// Races other than the three listed log an error and throw. The castle type below does the same,
  /// and the crystal type throws without logging.
  /// </summary>
  public EntityType GetCannonEntityType(int playerId)
  {
    switch (GetPlayerRace(playerId))
    {
      case RaceType.Elf:
        return EntityType.ElfCastleCannon;
      case RaceType.Human:
        return EntityType.HumanCastleCannon;
      case RaceType.Rock:
        return EntityType.RockCastleCannon;
    }
    Debug.LogError("Invalid race number");
    throw new Exception("Invalid race number");
  }

  public EntityType GetCastleEntityType(int playerId)
  {
    switch (GetPlayerRace(playerId))
    {
      case RaceType.Elf:
        return EntityType.ElfCastle;
      case RaceType.Human:
        return EntityType.HumanCastle;
      case RaceType.Rock:
        return EntityType.RockCastle;
    }
    Debug.LogError("Invalid race number");
    throw new Exception("Invalid race number");
  }

  public EntityType GetSpawnCrystalType(int playerId)
  {
    var race = GetPlayerRace(playerId);
    switch (race)
    {
      case RaceType.Elf:
        return EntityType.ElfSpawnCrystal;
      case RaceType.Human:
        return EntityType.HumanSpawnCrystal;
      case RaceType.Rock:
        return EntityType.RockSpawnCrystal;
    }
    throw new Exception("Invalid race type");
  }

  /// <summary>
  /// A playerId of -1 yields white instead of a team colour.
  /// </summary>
  public Color GetPlayerColor(int playerId)
  {
    if (playerId == -1)
    {
      return Color.white;
    }
    return GetPlayerTeamData(playerId).teamColor;
  }

  /// <summary>
  /// Team ids outside the array yield white.
  /// </summary>
  public Color GetTeamColor(int teamId)
  {
    if (teamId < 0 || teamId >= teams.Length)
    {
      return Color.white;
    }
    return teams[teamId].teamColor;
  }

  // tower data
  public int NumPlayerTowerFoundations(int playerId)
  {
    return towerMap.PlayerBuildableTowerFoundationCount(playerId);
  }

  /// <summary>
  /// The larger of the two teams' unitCap values.
  /// </summary>
  public int HighestUnitCap()
  {
    var ret = 0;
    for (var i = 0; i < NumTeams; ++i)
    {
      ret = Mathf.Max(ret, teams[i].unitCap);
    }
    return ret;
  }

  /// <summary>
  /// Upper bound on entities: 5, plus both unit caps, plus every tower foundation, so caps of 30
  /// and 30 with 6 foundations give 71.
  /// </summary>
  public int MaxNumberOfEntities()
  {
    var units = 5;
    for (var i = 0; i < NumTeams; ++i)
    {
      units = units + teams[i].unitCap;
    }
    units = units + towerMap.NumberOfFoundations;
    return units;
  }

  // spending rules
  public bool CanPlayerSupportUnit(int playerId, int unitCountCost, EntityType type, int unitTypeLimit)
  {
    // All three tests must pass. The team total must stay within unitCap, and the per-type count
    // within unitTypeLimit, where a negative limit means no per-type limit. The type must also be
    // in allowedUnits. For example, 28 units plus a cost of 3 against a cap of 30 gives 31 and
    // fails.
    var teamData = GetPlayerTeamData(playerId);

    var belowTeamUnitCap = teamData.unitCount + unitCountCost <= teamData.unitCap;
    var belowIndividualUnitLimit = unitTypeLimit >= 0 ? teamData.unitCounts[(int)type] + unitCountCost <= unitTypeLimit : true;

    var allowedThisLevel = teamData.allowedUnits.Contains(type);
    var ret = belowTeamUnitCap && belowIndividualUnitLimit && allowedThisLevel;

    return ret;
  }

  public bool CanPlayerAfford(int playerId, int goldCost)
  {
    // Gold is counted per team. A shortfall broadcasts CommandCantAfford only if none has been
    // sent since the last successful check. The flag is one field shared by all players, so any
    // success re-arms it.
    var team = GetPlayerTeamData(playerId);
    if (team.gold >= goldCost)
    {
      // Reset flag
      cantAffordSent = false;
      return true;
    }
    else
    {
      if(!cantAffordSent)
      {
        // Just went over, broadcast a cant afford
        cantAffordSent = true;
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandCantAfford());       
      }      
      return false;
    }
  }

  /// <summary>
  /// Replaces the allowed list outright; setup built it with AddUnique.
  /// </summary>
  public void SetTeamAllowedUnits(int teamId, List<EntityType> types)
  {
    var data = GetTeamData(teamId);
    data.allowedUnits = types;
  }

  public void SetTeamAllowedSaviors(int teamId, List<SaviorType> types)
  {
    var data = GetTeamData(teamId);
    data.allowedSaviors = types;
  }

  // data
  public void GetEntitySharedData<T>(EntityType entityType, out T data) where T : class, new()
  {
    SingletonMonobehavior<PersistentDataManager>.Instance.GetEntitySharedData<T>(entityType, out data);
  }

  public void GetEntitySharedData<T>(EntityBase entity, out T data) where T : class, new()
  {
    SingletonMonobehavior<PersistentDataManager>.Instance.GetEntitySharedData<T>(entity.type, out data);
  }

  /// <summary>
  /// Difficulty applies only to AI players, and human players get DifficultyType.None. The entity's
  /// current buffs are passed along, and data must be a non-null object to fill.
  /// </summary>
  public void GetEntityLocalData<T>(EntityBase entity, T data) where T : class, new()
  {
    if (data == null)
    {
      throw new System.Exception("Embedded entity data cannot be null");
    }
    var team = entity.teamData;
    var player = players[entity.playerId];
    DifficultyType difficulty = player.isAi ? team.difficulty : DifficultyType.None;
    localDataParams.currBuffs = entity.CurrentBuffs;
    localDataParams.difficulty = difficulty;
    SingletonMonobehavior<PersistentDataManager>.Instance.GetEntityLocalData<T>(entity.type, data, localDataParams);
  }

  /// <summary>
  /// Lookup by type alone, with no buffs and no difficulty.
  /// </summary>
  public void GetEntityLocalDataByType<T>(EntityType type, T data) where T : class, new()
  {
    if (data == null)
    {
      throw new System.Exception("Embedded entity data cannot be null");
    }
    localDataParams.currBuffs = null;
    localDataParams.difficulty = DifficultyType.None;
    SingletonMonobehavior<PersistentDataManager>.Instance.GetEntityLocalData<T>(type, data, localDataParams);
  }

  public void GetSaviorSharedData<T>(SaviorType saviorType, out T data) where T : class, new()
  {
    SingletonMonobehavior<PersistentDataManager>.Instance.GetSaviorSharedData<T>(saviorType, out data);
  }

  /// <summary>
  /// Like GetEntityLocalData but without buffs; the players must exist because the AI flag is read
  /// from them.
  /// </summary>
  public void GetSaviorLocalData<T>(SaviorType saviorType, int playerId, T data) where T : class, new()
  {
    if (data == null)
    {
      throw new System.Exception("Embedded savior data cannot be null");
    }
    var team = GetPlayerTeamData(playerId);
    var player = players[playerId];
    DifficultyType difficulty = player.isAi ? team.difficulty : DifficultyType.None;
    localDataParams.currBuffs = null;
    localDataParams.difficulty = difficulty;
    SingletonMonobehavior<PersistentDataManager>.Instance.GetSaviorLocalData<T>(saviorType, data, localDataParams);
  }

  public void GetAiData<T>(string brainType, out T data) where T : class, new()
  {
    SingletonMonobehavior<PersistentDataManager>.Instance.GetAiData<T>(brainType, out data);
  }
#endregion
}
