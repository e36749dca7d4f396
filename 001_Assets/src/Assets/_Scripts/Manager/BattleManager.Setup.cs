/*
 * Builds the battle from level and player data and tears it down again. Awake grabs the camera,
 * and Initialize then runs the setup steps in dependency order. First come the stage and level
 * data, then the two teams, then the players (whose ids and counts come from the teams), then the
 * saviors (whose local data needs the players). Towers, rails, spawners, tuning, command
 * registration, AI brains, object pooling and music follow, and StartIntro runs 0.1 seconds later.
 * OnDestroy unregisters the handlers that RegisterCommands adds and drops prefab references, and
 * OnCommandRestart reloads the scene to start over.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

public partial class BattleManager : InitializationSingleton<BattleManager>
{
  /// <summary>
  /// The camera is found by the scene object name BatMgr_ManualSetupReqd, so the scene must contain
  /// that object with a CameraRailMovement. The camera is placed at its pre-battle pose only when
  /// the intro will play.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();
    battleCamera = GameObject.Find("BatMgr_ManualSetupReqd").GetComponent<CameraRailMovement>();
    if (!skipIntroSequence)
    {
      battleCamera.SetPreBattlePositionAndZoom();
    }

    // Starts at 0 so that OnIntroEnd's count of two IntroEnd commands begins fresh.
    introEndCount = 0;
  }

  /// <summary>
  /// The castle intro gets timeTillBattle: the camera pan time minus player 0's castle animation
  /// length and offset, floored at 0. A 6 second pan with a 3 second animation and a 1 second
  /// offset gives 2, while a 3 second pan gives 0. When the intro is skipped, BattleStart is
  /// broadcast straight away and the camera does not pan.
  /// </summary>
  protected void StartIntro()
  {
    SingletonMonobehavior<StateMachineManager>.Instance.ResetAllStateMachines();

    var timeTillBattle = battleCamera.cameraData.panTime - players[0].castleController.CastleAnimationLength - players[0].castleController.castleAnimationOffset;

    if (timeTillBattle < 0)
    {
      timeTillBattle = 0;
    }

    if (skipIntroSequence)
    {
      SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandBattleStart());
    }
    else
    {
      SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandCastleIntroStart(timeTillBattle));
    }

    if (!skipIntroSequence)
      battleCamera.PanFullSceneOverTime(true);
  }

  /// <summary>
  /// Fires once: the handler unsubscribes itself, announces the skip, and marks the intro as
  /// skipped so OnBattleStart does not unsubscribe it again. It also halts the camera's automatic
  /// movement.
  /// </summary>
  protected void OnTouchDown(Vector2 touch)
  {
    IT_Gesture.onTouchDownPosE -= OnTouchDown;
    SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandCastleIntroSkip());
    skipIntroSequence = true;
    battleCamera.StopAutoMove();
  }

  /// <summary>
  /// Unregisters exactly the handlers that RegisterCommands adds, so any handler added there needs
  /// a matching line here. It then nulls each player's prefab references and the players array.
  /// </summary>
  protected override void OnDestroy()
  {
    if (SingletonMonobehavior<CommandController>.Exists)
    {
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.IntroEnd, OnIntroEnd);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.BattleStart, OnBattleStart);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.PlayerDefeated, OnPlayerDefeat);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.BattleEnd, OnBattleEnd);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.LevelCleanUp, OnLevelCleanup);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.ReadySetGoFinished, OnFightIntroDone);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.BattleRestart, OnCommandRestart);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.SpawnUnit, OnSpawnUnit);
      
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.DebugTest, OnCommandDebugTest);
      
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.SpawnTower, OnSpawnTower);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.SpawnSavior, OnSpawnSavior);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.SaviorFinished, OnSaviorFinished);

      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.ChangePlayerGold, OnCommandChangePlayerGold);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.ChangeTeamGold,   OnCommandChangeTeamGold);
      
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.UnitCreated,   OnCommandUnitCreate);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.UnitDestroyed, OnCommandUnitDestroy);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.KillUnit,       OnKillUnit);
      
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.TowerCreated,   OnCommandTowerCreate);
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.TowerDestroyed, OnCommandTowerDestroyed);
      
      SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.KillAllUnits, OnKillAllUnits);
    }

    if (SingletonMonobehavior<PersistentDataManager>.Exists)
    {
      SingletonMonobehavior<PersistentDataManager>.Instance.ClearPrefabs();
    }

    for (var i = 0; i < playerCount; ++i)
    {
      var player = players[i];
      var count = player.entityPrefabs.Count;
      for (int j = 0; j < count; ++j)
      {
        var entity = player.entityPrefabs[j];
        entity.prefab = null;
        player.entityPrefabs[j] = null;
      }
      player.entityPrefabs = null;
    }
    players = null;
    base.OnDestroy();
  }

  /// <summary>
  /// Logs the command's DebugPrint text at error level.
  /// </summary>
  void OnCommandDebugTest(Command cmd)
  {
    CommandDebugTest debugTest = cmd as CommandDebugTest;
    Debug.LogError(debugTest.DebugPrint);
  }

  /// <summary>
  /// Order matters: each setup step reads what the step before it built. RegisterCommands comes
  /// after the teams, players and spawners exist, which the handlers index into. Rails are
  /// initialised and their meshes generated only when the stage came from a prefab rather than from
  /// the scene.
  /// </summary>
  public override void Initialize()
  {
    // Subscribed before the intro starts so that a touch can skip it; either OnTouchDown or
    // OnBattleStart removes it.
    IT_Gesture.onTouchDownPosE += OnTouchDown; 
    LookUpStage();

    SetupInitialData();
    SetupTeamData();
    SetupPlayerData();
    SetupSaviors();
    LookupTowerData();
    if (!stageInScene)
    {
      SingletonMonobehavior<RailManager>.Instance.Initialize();
      GenerateRailMeshes.GenerateMeshesOnly();
    }

    var animManager = gameObject.AddComponent<AnimationManager>();
    animManager.Initialize();

    SetupSpawning();
    SetupTuningData();
    AddCursorStats();
    SetupBattleObjects();

    towerMap.Initialize();

    RegisterCommands();

    SetupCastles();

    AddPrefabsToPool();

    LoadMusic();

    this.InvokeAsCoroutine(StartIntro, 0.1f);
  }
	
  /// <summary>
  /// Starts the configured playlist and fades it to full volume over 0.1 seconds. It then queues or
  /// triggers the opening clip for battleMusicVariation values 0 to 3; any other value leaves the
  /// playlist as started.
  /// </summary>
  void LoadMusic()
  {
    DarkTonic.MasterAudio.MasterAudio.StartPlaylist(musicPlayList);

    float fadeTo = 1f;
    float fadeTime = 0.1f;

    DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(fadeTo, fadeTime);

    switch (persistentLevelData.battleMusicVariation)
    {
      case 0:
        DarkTonic.MasterAudio.MasterAudio.QueuePlaylistClip("BattleStart");
        break;
      case 1:
        DarkTonic.MasterAudio.MasterAudio.TriggerPlaylistClip("BattleStart01");
        break;
      case 2:
        DarkTonic.MasterAudio.MasterAudio.TriggerPlaylistClip("SO_BOSS_Warning");
        break;
      case 3:
        DarkTonic.MasterAudio.MasterAudio.TriggerPlaylistClip("BattleIntroClip");
        DarkTonic.MasterAudio.MasterAudio.QueuePlaylistClip("SO_ArenaBridge");
        break;
    }
  }

  void LookupTowerData()
  {
    towerMap = FindObjectOfType<TowerFoundationMap>();
  }

  /// <summary>
  /// Instantiates one savior target reticle per player and initialises it with that player's index;
  /// the cast to GameObject guards the Initialize call.
  /// </summary>
  void AddCursorStats()
  {
    for (int i = 0; i < playerCount; ++i)
    {
      var cursorStats = GameObject.Instantiate(battlePrefabs.saviorTargetReticle);
      var cursor = cursorStats as GameObject;
      if (cursor)
      {
        var targeter = cursor.GetComponent<SaviorTargetReticle_Original>();
        targeter.Initialize(i);
      }
    }
  }

  /// <summary>
  /// A Stage already in the scene is used as it is. Otherwise stagePrefab must be set or an
  /// exception is thrown, and a non-empty stagePrefabLocation from LevelManager replaces it before
  /// the load from Resources. stageInScene then becomes false, which later turns on rail setup and
  /// lets the UI player's own chosen units and saviors be used.
  /// </summary>
  void LookUpStage()
  {
    stageObject = FindObjectOfType<Stage>();
    if (stageObject == null)
    {
      if (stagePrefab == null)
      {
        Debug.Log("We are missing stage data ...");
        throw new System.Exception();
      }
      if (!string.IsNullOrEmpty(SingletonMonobehavior<LevelManager>.Instance.stagePrefabLocation))
      {
        stagePrefab = SingletonMonobehavior<LevelManager>.Instance.stagePrefabLocation;
      }
      stageInScene = false;
      stageObject = Instantiate(Resources.Load(stagePrefab));
    }
    // SetupInitialData and AssignPlayerCastle read overrideSettings directly, so the scene needs a
    // BattleOverrideSettings.
    overrideSettings = FindObjectOfType<BattleOverrideSettings>();

    stageLoaded = true;
  }

  void SetupBattleObjects()
  {
    SetupWaves();
    SetupTowerSpawning();
    SetupResourceClicker();
  }

  void SetupResourceClicker()
  {
    if (SingletonMonobehavior<ResourceClickerManager>.Instance != null)
    {
      SingletonMonobehavior<ResourceClickerManager>.Instance.Initialize();
    }
  }

  void SetupTowerSpawning()
  {
    towerMap.Initialize();
  }

  /// <summary>
  /// A WavesControllerOverride in the scene turns useOverrideWaves on, and
  /// GetWaveControllerFromOverride returns its controller.
  /// </summary>
  void SetupWaves()
  {
    wavesOverride = FindObjectOfType<WavesControllerOverride>();
    if (wavesOverride != null)
    {
      useOverrideWaves = true;
    }
  }

  /// <summary>
  /// stageLoaded is set by LookUpStage, which Initialize runs first, so on that path the override
  /// level data is handed to LevelManager. Level data comes from overrideSettings when
  /// overridePersLevelDataLoad is set; otherwise it comes from PersistentDataManager, looked up by
  /// LevelManager's current level and stage.
  /// </summary>
  void SetupInitialData()
  {
    var battleData = SingletonMonobehavior<PersistentDataManager>.Instance.GetBattleData();
    genericBattleData = battleData;
    
    if (stageLoaded)
    {
      var levelData = overrideSettings.overrideLevelData;
      SingletonMonobehavior<LevelManager>.Instance.AssignLevelData(levelData);
    }
    persistentLevelData = overrideSettings.overridePersLevelDataLoad ? overrideSettings.overridePersLevelData : SingletonMonobehavior<PersistentDataManager>.Instance.GetLevelData(SingletonMonobehavior<LevelManager>.Instance.currentLevelNumber, SingletonMonobehavior<LevelManager>.Instance.currentStageNumber);
    persistentLevelData.player1AvailableEntities.SetupActualPlayableEntities();

    levelResults = new LevelResultsData();
    SingletonMonobehavior<LevelManager>.Instance.AssignLevelResultsData(levelResults);

    currentTimeScale = 1f;
    // A stage that was never beaten (count 0 or below) pays InitialGoldPayout instead of
    // PersistentGoldPayout. Without a PlayerDataManager the persistent payout stays and
    // timesStageBeaten stays 0.
    goldPayout = persistentLevelData.PersistentGoldPayout;
    battleTimeLimit = persistentLevelData.battleTimeLimit;

    if (SingletonMonobehavior<PlayerDataManager>.Exists)
    {
      timesStageBeaten = SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.GetTimesStageBeaten(persistentLevelData.LevelNumber, persistentLevelData.StageNumber);

      if (timesStageBeaten <= 0)
      {
        goldPayout = persistentLevelData.InitialGoldPayout;
      }
    }
  }

  /// <summary>
  /// Builds both teams and hands out player ids in one running sequence. If team 0 has 2 players
  /// and team 1 has 1, team 0 gets ids 0 and 1 and team 1 gets id 2. SetupPlayerData walks the
  /// teams in the same order, so its ids match these lists. Each team gets its own unit, tower and
  /// castle layers, and only team 1 paths backwards.
  /// </summary>
  void SetupTeamData()
  {
    var playerId = 0;
    teams = new TeamData[NumTeams];
    for (var teamId = 0; teamId < NumTeams; ++teamId)
    {
      var unitLayer = teamId == 0 ? Layer.TeamZeroUnits : Layer.TeamOneUnits;
      var towerLayer = teamId == 0 ? Layer.TeamZeroTowers : Layer.TeamOneTowers;
      var castleLayer = teamId == 0 ? Layer.TeamZeroCastle : Layer.TeamOneCastle;
      var unitCap = persistentLevelData.GetTeamUnitCap(teamId);
      var pathBackwards = teamId == 1;
      var playersOnTeam = SingletonMonobehavior<LevelManager>.Instance.NumberOfPlayersOnTeam(teamId);
      var playerIds = new List<int>(playersOnTeam);
      for (var i = 0; i < playersOnTeam; ++i)
      {
        playerIds.Add(playerId);
        playerId++;
      }

      teams[teamId] = new TeamData()
      {
        teamId = teamId,
        units = new List<EntityMovement>(unitCap),
        towers = new List<EntityTower>(),
        playerIds = playerIds,
        playerOnTeam = playersOnTeam,
        race = persistentLevelData.GetTeamRace(teamId),
        gold = persistentLevelData.GetTeamStartingGold(teamId),
        goldPerTick = persistentLevelData.GetTeamGoldPerTick(teamId),
        unitCap = unitCap,
        teamColor = SingletonMonobehavior<PersistentDataManager>.Instance.GetTeamColor(teamId, persistentLevelData),
        timeBetweenAnySaviorUse = genericBattleData.sideSaviorUseTime,
        difficulty = SingletonMonobehavior<LevelManager>.Instance.GetCurrentDifficulty(),
        pathBackwards = pathBackwards,
        unitLayer = unitLayer,
        towerLayer = towerLayer,
        castleLayer = castleLayer
      };
    }
  }

  /// <summary>
  /// A team's saviors come from the player's chosen saviors, priced from the catalog, only when the
  /// level number is not 0, the team index equals uiPlayerId and the stage came from a prefab.
  /// Otherwise the level data decides. Each savior type is then added once to allowedSaviors.
  /// </summary>
  void SetupSaviors()
  {
    for (var teamId = 0; teamId < NumTeams; ++teamId)
    {
      var team = teams[teamId];
      if (persistentLevelData.LevelNumber != 0 && teamId == uiPlayerId && !stageInScene)
      {
        var chosenSaviors = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetAllChosenSaviors();
        var saviors = new TeamSaviorInfo[chosenSaviors.Length];
        for (var i = 0; i < chosenSaviors.Length; ++i)
        {
          TeamSaviorInfo saviorInfo;
          SingletonMonobehavior<PersistentDataManager>.Instance.GetSaviorSharedData<TeamSaviorInfo>(chosenSaviors[i], out saviorInfo);
          saviorInfo.cost = SaviorCostFromCatalog(saviorInfo.saviorCatalogName);
          saviors[i] = saviorInfo;
        }
        team.availableSaviors = saviors;
      }
      else
      {
        team.availableSaviors = CreateOverrideSaviorInfos(teamId);
      }

      for (var i = 0; i < team.availableSaviors.Length; ++i)
      {
        var saviorInfo = team.availableSaviors[i];
        Utils.AddUnique(team.allowedSaviors, saviorInfo.saviorType);
      }
    }
  }

  /// <summary>
  /// Builds one TeamSaviorInfo per selected savior and fills it from GetSaviorLocalData for that
  /// player, so the players must already be set up.
  /// </summary>
  TeamSaviorInfo[] CreateSaviorInfos(SelectedSaviorInfo[] selectedSaviors, int playerId)
  {
    var saviors = new TeamSaviorInfo[selectedSaviors.Length];
    for (var i = 0; i < saviors.Length; ++i)
    {
      var selected = selectedSaviors[i];
      var saviorInfo = new TeamSaviorInfo();
      GetSaviorLocalData<TeamSaviorInfo>(selected.saviorType, playerId, saviorInfo);
      saviorInfo.saviorType = selected.saviorType;
      saviors[i] = saviorInfo;
    }
    return saviors;
  }

  /// <summary>
  /// The array is sized by NumSpawnableSaviors. It is filled, in SaviorType order, with those of
  /// the values 0 to 10 that CanPlayerSpawnSavior accepts, each priced from the catalog.
  /// </summary>
  TeamSaviorInfo[] CreateOverrideSaviorInfos(int playerId)
  {
    var count = persistentLevelData.NumSpawnableSaviors(playerId);
    var index = 0;
    var saviors = new TeamSaviorInfo[count];
    for (var i = 0; i < 11; ++i)
    {
      var saviorType = (SaviorType)i;
      if (!persistentLevelData.CanPlayerSpawnSavior(playerId, saviorType))
      {
        continue;
      }
      var saviorInfo = new TeamSaviorInfo();
      GetSaviorLocalData<TeamSaviorInfo>(saviorType, playerId, saviorInfo);
      saviorInfo.saviorType = saviorType;
      saviorInfo.cost = SaviorCostFromCatalog(saviorInfo.saviorCatalogName);
      saviors[index] = saviorInfo;
      index++;
    }
    return saviors;
  }

  /// <summary>
  /// Returns the item's price in the GRAVITE virtual currency from the PlayFab catalog lookup, so
  /// an item listed at 25 returns 25. Returns -1 when DataProvider is absent, the item id is
  /// unknown, the item has no prices, or it has none in that currency.
  /// </summary>
  public static int SaviorCostFromCatalog(string itemId)
  {
    if (!SingletonMonobehavior<DataProvider>.Exists)
    {
      return -1;
    }

    CatalogItem item;
    if (!SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.itemLookup.TryGetValue(itemId, out item))
    {
      return -1;
    }
    if (item.VirtualCurrencyPrices == null)
    {
      return -1;
    }

    uint price = 0;
    if (item.VirtualCurrencyPrices.TryGetValue("GRAVITE", out price))
    {
      return (int)price;
    }
    return -1;
  }

  /// <summary>
  /// playerCount is the sum of each team's playerOnTeam, and ids are handed out in the same order
  /// that SetupTeamData used. Every type in a player's prefab list is added once to the team's
  /// allowedUnits, which CanPlayerSupportUnit checks.
  /// </summary>
  void SetupPlayerData()
  {
    playerCount = 0;
    for (var teamId = 0; teamId < NumTeams; ++teamId)
    {
      playerCount = playerCount + teams[teamId].playerOnTeam;
    }

    players = new PlayerBattleData[playerCount];
    var playerId = 0;
    for (var teamId = 0; teamId < NumTeams; ++teamId)
    {
      var team = teams[teamId];
      var playersOnTeam = team.playerOnTeam;
      for (var i = 0; i < playersOnTeam; ++i)
      {
        var isAi = SingletonMonobehavior<LevelManager>.Instance.IsPlayerAi(playerId);
        var entityPrefabs = CreateEntityPrefabs(playerId);
        players[playerId] = new PlayerBattleData()
        {
          playerId = playerId,
          teamId = teamId,
          isAi = isAi,
          spawnController = FindSpawnController(playerId),
          entityPrefabs = entityPrefabs
        };
        for (var j = 0; j < entityPrefabs.Count; ++j)
        {
          Utils.AddUnique(team.allowedUnits, entityPrefabs[j].type);
        }
        playerId++;
      }
    }
  }

  /// <summary>
  /// Finds the spawner by its scene name using a 1-based number, so player 0 looks for
  /// Player1_Spawner. A missing spawner logs an error and yields null.
  /// </summary>
  SpawnController FindSpawnController(int playerId)
  {
    var playerNumber = playerId + 1;
    var spawnerName = "Player" + playerNumber + "_Spawner";
    var spawner = GameObject.Find(spawnerName);
    if (spawner == null)
    {
      Debug.LogError("Missing spawn controller for player " + playerId + ": " + spawnerName);
      return null;
    }
    return spawner.GetComponent<SpawnController>();
  }

  /// <summary>
  /// For the UI player on a non-zero level with a prefab stage, the list holds the chosen units,
  /// the saboteur when the level allows it, and the unlocked towers. Otherwise each EntityType
  /// value from 0 to 143 is tried and kept when the level lets this player spawn it. On both paths
  /// a type with no prefab is skipped, and the cost, damage type and spawn icon are copied from the
  /// shared entity data.
  /// </summary>
  List<EntityPrefabData> CreateEntityPrefabs(int playerId)
  {
    var entityPrefabs = new List<EntityPrefabData>();
    if (persistentLevelData.LevelNumber != 0 && playerId == uiPlayerId && !stageInScene)
    {
      var types = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetChosenUnits(false);
      if (persistentLevelData.AllowSaboteurSpawn)
      {
        types = types.Concat(new EntityType[] { EntityType.HumanSaboteur }).ToArray();
      }
      var towers = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetUnlockedTowers();
      types = types.Concat(towers).ToArray();

      for (var i = 0; i < types.Length; ++i)
      {
        // Each chosen type is replaced by the type that matches its current upgrade level before
        // the prefab lookup.
        var type = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetCurrentUnitLevel(types[i]);
        var prefab = GetPrefab(type);
        if (prefab != null)
        {
          GenericEntityData entityData;
          GetEntitySharedData<GenericEntityData>(type, out entityData);
          UiEntityData uiData;
          GetEntitySharedData<UiEntityData>(type, out uiData);
          entityPrefabs.Add(new EntityPrefabData()
          {
            prefab = prefab,
            damageType = entityData.damageType,
            type = type,
            cost = entityData.cost,
            playerId = playerId,
            iconSpawnSpriteName = uiData.iconSpawnSpriteName
          });
        }
      }
    }
    else
    {
      for (var i = 0; i < 144; ++i)
      {
        var type = (EntityType)i;
        var prefab = GetEntityPrefabIfUsable(type, playerId);
        if (prefab != null)
        {
          GenericEntityData entityData;
          GetEntitySharedData<GenericEntityData>(type, out entityData);
          UiEntityData uiData;
          GetEntitySharedData<UiEntityData>(type, out uiData);
          entityPrefabs.Add(new EntityPrefabData()
          {
            prefab = prefab,
            damageType = entityData.damageType,
            type = type,
            cost = entityData.cost,
            playerId = playerId,
            iconSpawnSpriteName = uiData.iconSpawnSpriteName
          });
        }
      }
    }
    return entityPrefabs;
  }

  /// <summary>
  /// Returns null when the level does not allow this player the type, as well as when no prefab
  /// exists.
  /// </summary>
  public GameObject GetEntityPrefabIfUsable(EntityType type, int playerId)
  {
    GameObject prefab = null;
    if (persistentLevelData.CanPlayerSpawnEntity(playerId, type))
    {
      prefab = GetPrefab(type);
    }
    return prefab;
  }

  /// <summary>
  /// A missing or empty Prefab entry logs a warning and returns null, which CreateEntityPrefabs
  /// treats as not spawnable.
  /// </summary>
  public GameObject GetPrefab(EntityType type)
  {
    var entry = SingletonMonobehavior<PersistentDataManager>.Instance.GetEntityEntry(type, "Prefab");
    if (entry == null || entry.Length == 0)
    {
      Debug.LogWarning("No prefab entry for entity " + type + ".");
      return null;
    }
    return SingletonMonobehavior<PersistentDataManager>.Instance.GetPrefab(entry);
  }

  /// <summary>
  /// Loads the savior's prefab from its Prefab entry through PersistentDataManager.
  /// </summary>
  public GameObject GetPrefab(SaviorType type, int prefabLevel)
  {
    var entry = SingletonMonobehavior<PersistentDataManager>.Instance.GetSaviorEntry(type, "Prefab");
    return SingletonMonobehavior<PersistentDataManager>.Instance.GetPrefab(entry);
  }

  /// <summary>
  /// Only AI players are handled. Each gets an instance of aiBrainPrefab, whose AiBrain is stored
  /// on the player and given the player's id, the team's difficulty and the level's brain type.
  /// </summary>
  void SetupCastles()
  {
    for (int i = 0; i < playerCount; ++i)
    {
      var data = players[i];
      if (data.isAi)
      {
        // AI
        var go = battlePrefabs.aiBrainPrefab;
        var brainGO = GameObject.Instantiate(go) as GameObject;
        if (brainGO != null)
        {
          var team = GetPlayerTeamData(i);
          var brain = brainGO.GetComponent<AiBrain>();
          data.brain = brain;
          brain.AssignPlayer(data.playerId, team.difficulty, persistentLevelData.aiBrainType);
        }
      }
    }
  }

  /// <summary>
  /// Initialises each player's spawn controller with that player's index.
  /// </summary>
  void SetupSpawning()
  {
    for (var i = 0; i < playerCount; ++i)
    {
      var spawnController = players[i].spawnController;
      var playerNum = i;
      spawnController.Initialize(playerNum);
    }
  }

  /// <summary>
  /// Resets the time tuning and loads its interval values from battleTuningAsset; GetVariableModer
  /// and ManageTimer use it during the fight.
  /// </summary>
  void SetupTuningData()
  {
    timeTuning.Reset();
    timeTuning.SetupIntervalValues(battleTuningAsset);
  }

  /// <summary>
  /// Pausing sets timeScale to 0, which freezes battleTime, the paycheck countdown and every
  /// WaitForSeconds used here, and it also stops the camera's coroutines. Unpausing restores
  /// currentTimeScale rather than 1.
  /// </summary>
  internal void SetPaused(bool value)
  {
    if (value)
    {
      Time.timeScale = 0;
      BattleManager.Instance.GetBattleCamera().StopAllCoroutines();
    }
    else
    {
      Time.timeScale = BattleManager.Instance.currentTimeScale;
    }
  }

  /// <summary>
  /// Each registration here has a matching UnregisterAction in OnDestroy, so the two lists must
  /// change together.
  /// </summary>
  void RegisterCommands()
  {
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.IntroEnd, OnIntroEnd);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.BattleStart, OnBattleStart);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.PlayerDefeated, OnPlayerDefeat);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.BattleEnd, OnBattleEnd);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.LevelCleanUp, OnLevelCleanup);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.ReadySetGoFinished, OnFightIntroDone);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.BattleRestart, OnCommandRestart);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.SpawnUnit, OnSpawnUnit);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.SpawnTower, OnSpawnTower);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.DebugTest, OnCommandDebugTest);

    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.SpawnSavior, OnSpawnSavior);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.SaviorFinished, OnSaviorFinished);

    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.ChangePlayerGold, OnCommandChangePlayerGold);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.ChangeTeamGold,   OnCommandChangeTeamGold);
    
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.UnitCreated,   OnCommandUnitCreate);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.UnitDestroyed, OnCommandUnitDestroy);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.KillUnit,       OnKillUnit);
    
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.TowerCreated,   OnCommandTowerCreate);
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.TowerDestroyed, OnCommandTowerDestroyed);
    
    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.KillAllUnits, OnKillAllUnits);
  }

  /// <summary>
  /// Registers with the object pool every entity prefab, the bullet prefab of any entity whose
  /// EntityAttack has one, and each team's savior prefabs, all before the battle starts.
  /// </summary>
  void AddPrefabsToPool()
  {
    for (int i = 0; i < playerCount; ++i)
    {
      var player = players[i];
      for (var j = 0; j < player.entityPrefabs.Count; ++j)
      {
        var prefab = player.entityPrefabs[j].prefab;
        ObjectPool.RegisterPrefab(prefab);
        var entityAttack = prefab.GetComponent<EntityAttack>();
        if ((entityAttack != null) && (entityAttack.BulletPrefab != null))
        {
          ObjectPool.RegisterPrefab(entityAttack.BulletPrefab);
        }
      }
    }

    for (var i = 0; i < NumTeams; ++i)
    {
      var team = teams[i];
      for (var j = 0; j < team.availableSaviors.Length; ++j)
      {
        var availableSaviors = team.availableSaviors[j];

        var prefabLevel = 0;
        var prefab = GetPrefab(availableSaviors.saviorType, prefabLevel);
        ObjectPool.RegisterPrefab(prefab);
      }
    }
  }

  /// <summary>
  /// Unloads unused assets, clears rail callbacks, stops coroutines and resets the state machines,
  /// then reloads the current scene, so rail callbacks and coroutines from the old battle are
  /// stopped before the reload.
  /// </summary>
  void OnCommandRestart(Command cmd)
  {
    Resources.UnloadUnusedAssets();

    if (SingletonMonobehavior<RailManager>.Exists)
    {
      SingletonMonobehavior<RailManager>.Instance.ClearAllCallbacks();
    }

    StopAllCoroutines();

    SingletonMonobehavior<StateMachineManager>.Instance.ResetAllStateMachines();

    Application.LoadLevel(Application.loadedLevel);
  }
}
