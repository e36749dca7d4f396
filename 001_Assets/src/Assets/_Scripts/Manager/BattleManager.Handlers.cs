/*
 * Handles the battle's command traffic and the timed loops that run while a fight is live.
 * Handlers registered with CommandController update the shared team and player arrays (gold, unit
 * and tower lists, per-type counts) and the PlayerBattleStats tally, then broadcast follow-up
 * commands such as SyncEconomyUi or BattleEnd. The sequence is: a second IntroEnd enters
 * ReadySetGoState, ReadySetGoFinished leads to BattleStart, and BattleStart starts the timer,
 * paycheck, income-rate and nanny coroutines. PlayerDefeated ends the battle once a team has no
 * players left, and BattleEnd or LevelCleanup stop it. The loops watch the static battleGoing
 * flag, so clearing it is what ends them.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;

public partial class BattleManager : InitializationSingleton<BattleManager>
{
  /// <summary>
  /// Gold and its per-tick rate are stored on the team, so the change lands on the team that owns
  /// PlayerId and every player on that team shares it. The economy UI sync is broadcast even when
  /// the command is not a CommandChangePlayerGold.
  /// </summary>
  void OnCommandChangePlayerGold(Command cmd)
  {
    var changeGold = cmd as CommandChangePlayerGold;
    if (changeGold != null)
    {
      var team = GetPlayerTeamData(changeGold.PlayerId);
      team.gold += changeGold.goldChange;
      team.goldPerTick += changeGold.goldTickChange;
    }
    SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(CommandId.SyncEconomyUi));
  }

  /// <summary>
  /// Same update as the player variant, but the team is addressed by its index directly.
  /// </summary>
  void OnCommandChangeTeamGold(Command cmd)
  {
    var changeGold = cmd as CommandChangeTeamGold;
    if (changeGold != null)
    {
      var team = GetTeamData(changeGold.teamId);
      team.gold += changeGold.goldChange;
      team.goldPerTick += changeGold.goldTickChange;
    }
    SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(CommandId.SyncEconomyUi));
  }

  // Unit
  void OnCommandUnitCreate(Command cmd)
  {
    // Keeps three views of the team's army in step: the unitCount total, the units list and the
    // unitCounts slot indexed by the entity type's integer value. CanPlayerSupportUnit and the
    // kill helpers read these. The unit is also registered on its rail under its team id, so
    // OnCommandUnitDestroy has to undo every one of these steps.
    var unitCreate = cmd as CommandUnitCreated;
    if (unitCreate != null)
    {
      var team = GetPlayerTeamData(unitCreate.PlayerId);
      var unit = unitCreate.unitCreated;

      team.unitCount++;
      team.units.Add(unit);

      team.unitCounts[(int)unit.myEntity.type]++;

      SingletonMonobehavior<RailManager>.Instance.AddUnitToRail(unit.myEntity.railPosition.railId, unit.myEntity, team.teamId);
    }
  }

  /// <summary>
  /// A loss by the UI player feeds the lost-unit stats, split by the base type that UpgradeData
  /// reports; base types outside the five listed count only in the total. A loss by any other
  /// player counts as an enemy kill and unlocks the slayer achievement.
  /// </summary>
  void OnCommandUnitDestroy(Command cmd)
  {
    var unitDestroyed = cmd as CommandUnitDestroyed;
    if (unitDestroyed != null)
    {
      var team = GetPlayerTeamData(unitDestroyed.PlayerId);
      if (unitDestroyed.PlayerId == uiPlayerId)
      {
        battleStats.totalUnitsLost++;

        // Save stats for types.
        if (SingletonMonobehavior<DataProvider>.Exists)
        {
          switch (SingletonMonobehavior<DataProvider>.Instance.UpgradeData.GetBaseType(unitDestroyed.unitDestroyed.myEntityType))
          {
            case EntityType.HumanTank:
            case EntityType.HumanMaurader:
            case EntityType.HumanPikeman:
              battleStats.meleeUnitsLost++;
              break;
            case EntityType.HumanMusketeer:
              battleStats.rangedUnitsLost++;
              break;
            case EntityType.HumanWizard:
              battleStats.magicUnitsLost++;
              break;
          }
        }
      }
      else
      {
        PlayerDataManager.AddToTotalUnitsKilled(1);
        battleStats.enemyUnitsKilled++;
        if (SingletonMonobehavior<AchievementManager>.Exists)
        {
          SingletonMonobehavior<AchievementManager>.Instance.UnlockAchievement(SingletonMonobehavior<AchievementManager>.Instance.MMA_Slayer);
        }
      }

      // Reverses OnCommandUnitCreate step for step: the count, the list entry, the per-type slot
      // and the rail registration.
      var unit = unitDestroyed.unitDestroyed;

      team.unitCount--;
      Utils.RemoveUnordered(team.units, unit);

      team.unitCounts[(int)unit.myEntity.type]--;

      SingletonMonobehavior<RailManager>.Instance.RemoveUnitFromRail(unit.myEntity.railPosition.railId, unit.myEntity, team.teamId);
    }
  }

  /// <summary>
  /// Adds the tower to its owner's team list, which GetTeamTowers returns and KillTowers empties
  /// when that team loses.
  /// </summary>
  void OnCommandTowerCreate(Command cmd)
  {
    var towerCreate = cmd as CommandTowerCreated;
    if (towerCreate != null)
    {
      var team = GetPlayerTeamData(towerCreate.PlayerId);
      if (towerCreate != null)
      {
        var towers = GetTeamTowers(team.teamId);
        towers.Add(towerCreate.towerCreated);
      }
    }
  }

  /// <summary>
  /// A tower lost by any player other than the UI player unlocks an achievement, and the tower then
  /// leaves its team's list.
  /// </summary>
  void OnCommandTowerDestroyed(Command cmd)
  {
    var towerDestroyed = cmd as CommandTowerDestroyed;
    if (towerDestroyed != null)
    {
      var team = GetPlayerTeamData(towerDestroyed.PlayerId);
      if (towerDestroyed.PlayerId != uiPlayerId)
      {
        if (SingletonMonobehavior<AchievementManager>.Exists)
        {
          SingletonMonobehavior<AchievementManager>.Instance.UnlockAchievement(SingletonMonobehavior<AchievementManager>.Instance.MMA_Samson);
        }
      }

      if (towerDestroyed != null)
      {
        var towers = GetTeamTowers(team.teamId);
        Utils.RemoveUnordered(towers, towerDestroyed.towerDestroyed);
      }
    }
  }

  // Deployment
  void OnSpawnUnit(Command cmd)
  {
    // Deployment goes through the spawning player's SpawnController. For the UI player the rail
    // hint stays -1, the nanny countdown restarts because the player acted, and deployment stats
    // are recorded by base type. Other players pass the command's closestRailToDeployArea instead,
    // and only the enemy counter rises.
    var spawnUnitCmd = cmd as CommandSpawnUnit;
    if (spawnUnitCmd != null)
    {
      var spawnController = players[spawnUnitCmd.playerNum].spawnController;

      int closestRail = -1;
      if (spawnUnitCmd.playerNum == uiPlayerId)
      {
        RestartNannyTimer();

        battleStats.totalUnitsDeployed++;
        PlayerDataManager.AddToTotalUnitsDeployed(1);

        // Save stats for types.
        if (SingletonMonobehavior<DataProvider>.Exists)
        {
          switch (SingletonMonobehavior<DataProvider>.Instance.UpgradeData.GetBaseType(spawnUnitCmd._unitToSpawn))
          {
            case EntityType.HumanTank:
            case EntityType.HumanMaurader:
            case EntityType.HumanPikeman:
              battleStats.meleeUnitsDeployed++;
              break;
            case EntityType.HumanMusketeer:
              battleStats.rangedUnitsDeployed++;
              break;
            case EntityType.HumanWizard:
              battleStats.magicUnitsDeployed++;
              break;
          }
        }
      }
      else
      {
        closestRail = spawnUnitCmd.closestRailToDeployArea;
        battleStats.enemyUnitsDeployed++;
      }

      // Spawn it
      spawnController.SpawnUnit(spawnUnitCmd._unitToSpawn, spawnUnitCmd.railToSpawnOn, closestRail, spawnUnitCmd.useMoney);
    }
  }

  /// <summary>
  /// Hands spawning over to the AutoSpawnState state.
  /// </summary>
  void AutoDeployment()
  {
    SingletonMonobehavior<StateMachineManager>.Instance.EnterState("AutoSpawnState");
  }

  // Savior
  void OnSpawnSavior(Command a)
  {
    // Records the use and then deploys through the object that the factory builds for the savior's
    // deploymentType. Cost decides paid versus free, so a cost of 0 and the -1 that
    // SaviorCostFromCatalog returns on a failed lookup both count as free, while a cost of 25
    // increments paidSaviorsUsed.
    var savior = a as CommandSpawnSavior;
    if (savior == null)
    {
      return;
    }
    var info = savior.saviorInfo;

    if (GoogleAnalyticsV3.instance != null)
    {
      GoogleAnalyticsV3.instance.LogEvent("Battle", "SaviorUse", info.saviorType.ToString(), (long)battleTime);
    }

    // Count paid vs free
    if (info.cost > 0)
    {
      battleStats.paidSaviorsUsed++;
    }
    else
    {
      battleStats.freeSaviorsUsed++;
    }
    PlayerDataManager.AddToTotalSaviorsDeployed(1);
    battleStats.totalSaviorsUsed++;

    // Create deployment object
    var deployment = SaviorDeploymentFactory.Create(savior.saviorInfo.deploymentType);

    var timeToWait = 0f;
    // Saviors that need a ground target deploy timeBetweenTargetDeploy seconds later through the
    // SpawnSavior coroutine. Because that coroutine runs on this component, StopAllCoroutines in
    // OnPlayerDefeat or OnLevelCleanup drops a pending deploy.
    if (savior.saviorInfo.needsGroundPosition)
    {
      timeToWait = savior.saviorInfo.timeBetweenTargetDeploy;
      StartCoroutine(SpawnSavior(timeToWait, deployment, savior));
    }
    else
    {
      deployment.Deploy(savior);
    }
  }

  /// <summary>
  /// WaitForSeconds runs on scaled time, so the delay does not advance while SetPaused holds
  /// timeScale at 0.
  /// </summary>
  IEnumerator SpawnSavior(float timeTowWait, SaviorDeployment deployment, CommandSpawnSavior commandStruct)
  {
    yield return new WaitForSeconds(timeTowWait);
    deployment.Deploy(commandStruct);
  }

  void OnSaviorFinished(Command cmd)
  {
  }

  void OnSpawnTower(Command a)
  {
    var towerCommand = a as CommandSpawnTower;
    if (towerCommand != null)
    {
      towerMap.SpawnTower(towerCommand.PlayerId, towerCommand.towerId, towerCommand.towerType, false);
    }
  }

  /// <summary>
  /// The intro advances only when the second IntroEnd arrives; a third does not re-enter
  /// ReadySetGoState because the test is for equality. The counter is zeroed in Awake, OnBattleEnd
  /// and OnLevelCleanup.
  /// </summary>
  void OnIntroEnd(Command a)
  {
    introEndCount = introEndCount + 1;
    if (introEndCount == 2)
    {
      SingletonMonobehavior<StateMachineManager>.Instance.EnterState("ReadySetGoState");
    }
  }

  /// <summary>
  /// Bridges ReadySetGoFinished to CommandBattleStart, which reaches OnBattleStart through the
  /// command controller.
  /// </summary>
  void OnFightIntroDone(Command a)
  {
    SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandBattleStart());
  }

  /// <summary>
  /// Music fades to silence over battleMusicFadeTime, and every call decrements the defeated
  /// player's team count and logs stats. The battle ends only when that count reaches 0. With two
  /// teams the winner is the other team, so losing team 1 gives winningTeam 0, and playerWon
  /// records whether the UI team survived so OutroBackout can read it.
  /// </summary>
  void OnPlayerDefeat(Command cmd)
  {
    float fadeTo = 0;
    float fadeTime = battleMusicFadeTime;

    DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(fadeTo, fadeTime);

    UserCommand playerDefeatCmd = cmd as UserCommand;

    // Find team
    var team = GetPlayerTeamData(playerDefeatCmd.PlayerId);
    var losingTeam = team.teamId;
    team.playerOnTeam--;
    Log();
    if (team.playerOnTeam != 0)
    {
      return;
    }

    playerWon = losingTeam != uiTeamId;
    var winningTeam = losingTeam == 0 ? 1 : 0;
    SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandBattleEnd(winningTeam));

    // Set by whether the defeated player is someone other than the UI player; it picks the outro
    // state and the camera direction below.
    var uiPlayerWon = playerDefeatCmd.PlayerId != uiPlayerId;
    var outroState = uiPlayerWon ? "VictoryOutroState" : "DefeatOutroState";

    // UI-win branch: analytics, a camera move to the far end (percent 1) with
    // OnEnemyCastleDestroyed as the callback, an achievement, and a StageComplete broadcast
    // carrying the level index from LevelProgress.
    if (uiPlayerWon)
    {
      if (GoogleAnalyticsV3.instance != null)
      {
        GoogleAnalyticsV3.instance.LogTiming("Battle", (long)battleTime, "Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber, "LevelTiming");
        GoogleAnalyticsV3.instance.LogEvent("Battle", "Loss", "Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber, (long)battleTime);
        // The prefix increment raises the in-memory count loaded in SetupInitialData before the
        // value is sent.
        GoogleAnalyticsV3.instance.LogEvent("Battle", "Loss", "Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber, ++timesStageBeaten);
      }
      
      battleCamera.AutoMoveToPercent(1f, OnEnemyCastleDestroyed, false);

      if (SingletonMonobehavior<AchievementManager>.Exists)
      {
        SingletonMonobehavior<AchievementManager>.Instance.UnlockAchievement(SingletonMonobehavior<AchievementManager>.Instance.MMA_Tourist);
      }

      var levelIndex = SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.GetLevelIndex(persistentLevelData.LevelNumber);
      SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandStageComplete(levelIndex, persistentLevelData.StageNumber));
    }
    else
    {
      // Find out why he lost
      if (battleTime >= battleTimeLimit)
      {
        // A defeat at or past battleTimeLimit is classed as outOfTime, and any earlier one as
        // castleDestroyed.
        loseReason = BattleLoseReason.outOfTime;
      }
      else
      {
        loseReason = BattleLoseReason.castleDestroyed;
      }

      if (GoogleAnalyticsV3.instance != null)
      {
        GoogleAnalyticsV3.instance.LogEvent("Battle", "Defeat", "Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber, (long)battleTime);
      }

      if (SingletonMonobehavior<AchievementManager>.Exists)
      {
        SingletonMonobehavior<AchievementManager>.Instance.UnlockAchievement(SingletonMonobehavior<AchievementManager>.Instance.MMA_OneandDone);
      }

      battleCamera.AutoMoveToPercent(0.0f, OnPlayerCastleDestroyed, false);
    }

    // Ends the timer, paycheck, income-rate and nanny loops and any pending savior deploy before
    // the outro. The victory delays queued just below start after this call, so they still run.
    StopAllCoroutines();

    var winningUnits = GetTeamUnits(winningTeam);
    foreach (var unit in winningUnits)
    {
      // Each winning unit plays its victory animation after a random delay of up to 1.5 seconds,
      // so the units do not all start together.
      this.InvokeAsCoroutine(unit.myEntity.PlayVictory, UnityEngine.Random.Range(0, 1.5f));
    }

    var losingUnits = GetTeamUnits(losingTeam);
    // KillUnits and KillTowers call OnDeath on every entry and then clear the losing team's lists.
    KillUnits(losingUnits);

    var losingTowers = GetTeamTowers(losingTeam);
    KillTowers(losingTowers);

    // OnOutroStarted is passed to EnterState and schedules OutroBackout for 2.5 seconds later.
    SingletonMonobehavior<StateMachineManager>.Instance.EnterState(outroState, null, false, OnOutroStarted);
  }

  /// <summary>
  /// Camera callbacks: a UI win passes 1 and a UI loss passes 0 to OnCastleDestroyed, which plays
  /// the victory stinger for 1.
  /// </summary>
  void OnEnemyCastleDestroyed()
  {
    OnCastleDestroyed(1);
  }

  void OnPlayerCastleDestroyed()
  {
    OnCastleDestroyed(0);
  }

  void OnOutroStarted()
  {
    this.InvokeAsCoroutine(OutroBackout, 2.5f);
  }

  /// <summary>
  /// Pops the outro state, then opens the victory or loss dialog according to playerWon and stores
  /// the same result in levelResults.
  /// </summary>
  void OutroBackout()
  {
    var smm = SingletonMonobehavior<StateMachineManager>.Instance;
    smm.Pop(true, null);
    if (playerWon == true)
    {
      levelResults.playerWon = true;
      SingletonMonobehavior<StateMachineManager>.Instance.EnterState("VictoryDialogState");
    }
    else
    {
      levelResults.playerWon = false;
      SingletonMonobehavior<StateMachineManager>.Instance.EnterState("LossDialogState");
    }
  }

  /// <summary>
  /// Sends the battle stats to analytics, with KDR multiplied by 100 and truncated (1.257 becomes
  /// 125), and then picks the loss suggestion. It runs on every PlayerDefeated, before
  /// OnPlayerDefeat checks whether the team has run out of players.
  /// </summary>
  void Log()
  {
    if (GoogleAnalyticsV3.instance != null)
    {
      GoogleAnalyticsV3.instance.LogEvent("Battle", "BattleStats", "Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber + "_UnitsDeployed", (long)battleStats.totalUnitsDeployed);
      GoogleAnalyticsV3.instance.LogEvent("Battle", "BattleStats", "Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber + "_SaviorsDeployed", (long)battleStats.totalSaviorsUsed);
      GoogleAnalyticsV3.instance.LogEvent("Battle", "BattleStats", "Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber + "_SaviorsDeployed_Paid", (long)battleStats.paidSaviorsUsed);
      GoogleAnalyticsV3.instance.LogEvent("Battle", "BattleStats", "Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber + "_SaviorsDeployed_Free", (long)battleStats.freeSaviorsUsed);
      GoogleAnalyticsV3.instance.LogEvent("Battle", "BattleStats", "Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber + "_KDR", (long)(battleStats.KillDeathRatio * 100f));
    }


    SetLossSuggestion();
  }

  /// <summary>
  /// Picks one suggestion through a first-match chain, so the order is the priority. With the
  /// default thresholds, team 0 holding 600 gold or more gives spawnMoreTroops whatever else
  /// happened. With kdr 0.2 and melee and non-melee shares of 0.5 each, the second test fails (0.5
  /// is below 0.3 + 0.3) and the third passes, giving utilizeRange. Gems stay 0 without PlayerData,
  /// so useMorePaidSaviors cannot be chosen and buyMoreGravite can.
  /// </summary>
  void SetLossSuggestion()
  {
    float kdr = battleStats.KillDeathRatio;
    uint gems = 0;
    if (SingletonMonobehavior<PlayerData>.Exists)
    {
      gems = SingletonMonobehavior<PlayerData>.Instance.Gems.amount;
    }

    if (teams[0].gold >= tooMuchGoldOnLoss)
    {
      loseSuggestion = BattleLoseSuggestion.spawnMoreTroops;
    }
    else if (kdr <= badKillDeathRatio && battleStats.PlayerMeleeUnitPercent >= tooFewMeleeUnitsPercent && battleStats.PlayerNonMeleeUnitPercent >= tooFewRangedPercent + tooFewMagicPercent)
    {
      loseSuggestion = BattleLoseSuggestion.rememberRPS;
    }
    else if (kdr <= badKillDeathRatio && battleStats.PlayerNonMeleeUnitPercent <= tooFewRangedPercent + tooFewMagicPercent)
    {
      loseSuggestion = BattleLoseSuggestion.utilizeRange;
    }
    else if (kdr <= badKillDeathRatio && battleStats.PlayerMeleeUnitPercent <= tooFewMeleeUnitsPercent)
    {
      loseSuggestion = BattleLoseSuggestion.useFodderUnits;
    }
    else if (kdr < badKillDeathRatio)
    {
      loseSuggestion = BattleLoseSuggestion.upgradeUnits;
    }
    // the player has gravite to spend but didn't use paid saviors, so go spend it!
    else if (gems > enoughGraviteToSpend && battleStats.paidSaviorsUsed <= tooFewPaidSaviorsUsed)
    {
      loseSuggestion = BattleLoseSuggestion.useMorePaidSaviors;
    }
    else if (battleStats.totalSaviorsUsed <= tooFewSaviorsUsed)
    {
      loseSuggestion = BattleLoseSuggestion.useMoreSaviors;
    }
    else if (gems <= tooLittleGravite)
    {
      loseSuggestion = BattleLoseSuggestion.buyMoreGravite;
    }
    else
    {
      // generic suggestion if we reach the bottom without setting anything specific
      loseSuggestion = BattleLoseSuggestion.upgradeUnits;
    }
  }

  /// <summary>
  /// Restores playlist volume to full at once, since OnPlayerDefeat faded it out. It then plays the
  /// victory stinger for id 1 and the defeat stinger otherwise, and shuts down the animation and
  /// effects of that player's castle.
  /// </summary>
  public void OnCastleDestroyed(int playerId)
  {
    float fadeTo = 1f;
    float fadeTime = 0f;

    DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(fadeTo, fadeTime);

    if (playerId == 1)
    {
      // player destroyed AI
      DarkTonic.MasterAudio.MasterAudio.StartPlaylist(victoryStinger);
    }
    else
    {
      // AI destroyed player
      DarkTonic.MasterAudio.MasterAudio.StartPlaylist(defeatStinger);
    }

    players[playerId].castleController.ShutDownAnimationAndFX();
  }


  // Error Handling
  public void OnKillUnit(Command cmd)
  {
    // Lets a command kill a single unit directly through its OnDeath.
    var killUnit = cmd as CommandKillUnit;
    if (killUnit != null)
    {
      killUnit.Unit.OnDeath();
    }
  }

  /// <summary>
  /// Finds the given player's team and kills every unit on it, leaving the team's list empty.
  /// </summary>
  public void OnKillAllUnits(Command cmd)
  {
    var killUnits = cmd as CommandKillAllUnits;
    if (killUnits != null)
    {
      var killingTeam = players[killUnits.playerId].teamId;
      var unitsToKill = GetTeamUnits(killingTeam);
      KillUnits(unitsToKill);
    }
  }

  /// <summary>
  /// Walks from the end, so if OnDeath removes the visited entry, the entries not yet visited keep
  /// their indices. Clear then empties the list whatever OnDeath did to it.
  /// </summary>
  void KillUnits(List<EntityMovement> units)
  {
    for (var i = units.Count - 1; i >= 0; --i)
    {
      var myEntity = units[i].myEntity;
      myEntity.OnDeath();
    }
    units.Clear();
  }

  /// <summary>
  /// Calls OnDeath on each tower in a forward pass, then Clear empties the list.
  /// </summary>
  void KillTowers(List<EntityTower> towers)
  {
    for (var i = 0; i < towers.Count; ++i)
    {
      var myEntity = towers[i].myEntity;
      myEntity.OnDeath();
    }
    towers.Clear();
  }

  /// <summary>
  /// Clearing battleGoing is what lets ManageTimer, Paycheck and PlayerRateManager leave their
  /// loops. The time scale goes back to 1 in both the field and Time.timeScale, so a later
  /// SetPaused(false) restores normal speed. The elapsed time is stored in levelResults before
  /// OutroStart is broadcast.
  /// </summary>
  void OnBattleEnd(Command a)
  {
    battleGoing = false;
    introEndCount = 0;

    if (SingletonMonobehavior<RailManager>.Exists)
    {
      SingletonMonobehavior<RailManager>.Instance.ClearAllCallbacks();
    }

    if (nannyCoroutine != null)
    {
      StopCoroutine(nannyCoroutine);
    }

    currentTimeScale = Time.timeScale = 1f;

    levelResults.timeplayed = battleTime;

    SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(CommandId.OutroStart));
  }

  /// <summary>
  /// Ends the battle state, then reloads the current scene through OnCommandRestart; neither
  /// handler reads its command argument, so null is accepted.
  /// </summary>
  public void ForceRestart()
  {
    OnBattleEnd(null);
    OnCommandRestart(null);
  }

  /// <summary>
  /// Stops every coroutine and loads the after-cleanup scene 0.1 seconds later.
  /// </summary>
  void OnLevelCleanup(Command cmd)
  {
    battleGoing = false;
    introEndCount = 0;

    StopAllCoroutines();

    this.InvokeAsCoroutine(LoadLevelSelect, 0.1f);
  }

  void LoadLevelSelect()
  {
    SingletonMonobehavior<LevelManager>.Instance.RequestLoadLevel(genericBattleData.afterCleanupSceneName);
  }

  /// <summary>
  /// The touch-to-skip handler added in Initialize removes itself when it fires and sets
  /// skipIntroSequence. So it is still subscribed, and is removed here, only while the flag is
  /// false.
  /// </summary>
  void OnBattleStart(Command a)
  {
    if (!skipIntroSequence)
    {
      IT_Gesture.onTouchDownPosE -= OnTouchDown;
    }

    SingletonMonobehavior<StateMachineManager>.Instance.ResetAllStateMachines();
    var nextState = SingletonMonobehavior<StateMachineManager>.Instance.EnterState("FightState");

    // log Battle start
    if (GoogleAnalyticsV3.instance != null)
    {
      GoogleAnalyticsV3.instance.LogScreen("Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber);
      GoogleAnalyticsV3.instance.LogEvent("Battle", "Start", "Level" + persistentLevelData.LevelNumber + "." + persistentLevelData.StageNumber, SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.GetTimesPlayed(persistentLevelData.LevelNumber, persistentLevelData.StageNumber));
    }

    // payTimer starts at one full pay period, so the first income tick comes one period into the
    // fight. battleGoing is set before the loops start because each loop leaves once it sees the
    // flag false.
    payTimer = persistentLevelData.economyPayRate;
    battleGoing = true;

    StartCoroutine(Paycheck());
    StartCoroutine(PlayerRateManager());
    StartCoroutine(ManageTimer());

    RestartNannyTimer();

    if (SingletonMonobehavior<ResourceClickerManager>.Instance != null)
    {
      SingletonMonobehavior<ResourceClickerManager>.Instance.Activate();
    }
  }

  /// <summary>
  /// When the app is paused while the state machine is at its top state, a quit confirmation dialog
  /// opens; resuming does nothing here.
  /// </summary>
  public void OnApplicationPause(bool paused)
  {
    if (paused)
    {
      if (SingletonMonobehavior<StateMachineManager>.Instance.IsAtTop())
      {
        SingletonMonobehavior<StateMachineManager>.Instance.EnterState("QuitConfirmationDialog");
      }
    }
  }

  /// <summary>
  /// battleTime accumulates scaled deltaTime, so a pause at timeScale 0 freezes both the clock and
  /// the tuning time set through timeTuning.SetTime. On any frame where battleTime is at or past
  /// the limit, a defeat of player 0 is broadcast. battleGoing is checked after each frame's yield,
  /// so the loop runs until the battle is marked over.
  /// </summary>
  IEnumerator ManageTimer()
  {
    battleTime = 0;
    while (true)
    {
      battleTime = battleTime + Time.deltaTime;

      timeTuning.SetTime(battleTime);

      if (battleTime >= battleTimeLimit)
      {
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(0, CommandId.PlayerDefeated));
      }

      yield return null;

      if (battleGoing == false)
      {
        break;
      }
    }
  }

  /// <summary>
  /// Counts payTimer down by scaled deltaTime. At or below zero it recomputes the period as
  /// economyPayRate times the GoldTickMod tuning modifier, so a rate of 5 with a modifier of 0.8
  /// pays every 4 seconds, and then pays every team. payInterval also feeds
  /// PercentageToNextPayCheck.
  /// </summary>
  IEnumerator Paycheck()
  {
    while (true)
    {
      if (payTimer <= 0)
      {
        var goldModer = GetVariableModer("GoldTickMod");
        payInterval = persistentLevelData.economyPayRate * goldModer;
        payTimer = payInterval;
        IncomeTick();
      }

      payTimer -= Time.deltaTime;

      if (battleGoing == false)
      {
        break;
      }

      yield return null;
    }
  }

  /// <summary>
  /// Keeps a single nanny countdown: any running one is stopped before a new one starts, so each UI
  /// deployment pushes the countdown back to a fresh 30 seconds.
  /// </summary>
  void RestartNannyTimer()
  {
    if (nannyCoroutine != null)
    {
      StopCoroutine(nannyCoroutine);
    }
    nannyCoroutine = StartCoroutine(NannyTimer());
  }

  /// <summary>
  /// After 30 seconds it polls once a second until the UI player's team holds at least 500 gold,
  /// then broadcasts CommandSpawnUnitNanny. The handle is cleared at the end so RestartNannyTimer
  /// does not try to stop a finished coroutine.
  /// </summary>
  IEnumerator NannyTimer()
  {
    yield return new WaitForSeconds(30f);

    var playerTeam = GetPlayerTeamData(uiPlayerId);
    while (true)
    {
      if (playerTeam.gold >= 500)
      {
        break; 
      }

      yield return new WaitForSeconds(1f);
    }

    SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandSpawnUnitNanny());

    nannyCoroutine = null;
  }

  /// <summary>
  /// Adds each team's goldPerTick to its gold, then asks the economy UI to refresh.
  /// </summary>
  void IncomeTick()
  {
    for (var i = 0; i < teams.Length; ++i)
    {
      var teamData = teams[i];
      teamData.gold += teamData.goldPerTick;
    }
    SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(CommandId.SyncEconomyUi));
  }

  /// <summary>
  /// Every changeIncomeRate seconds, each team's goldPerTick moves by changeIncomeAmount and is
  /// clamped at 0, so a rate of 3 with an amount of -5 ends at 0 rather than -2.
  /// </summary>
  IEnumerator PlayerRateManager()
  {
    while (true)
    {
      yield return new WaitForSeconds(changeIncomeRate);

      for (var i = 0; i < teams.Length; ++i)
      {
        var teamData = teams[i];
        teamData.goldPerTick += changeIncomeAmount;
        teamData.goldPerTick = Mathf.Max(teamData.goldPerTick, 0);
      }
      if (battleGoing == false)
      {
        break;
      }
    }
  }
}
