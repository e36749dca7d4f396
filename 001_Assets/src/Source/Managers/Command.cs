/*
 * Defines the command objects that are sent through CommandController, where listeners register a
 * handler per CommandId. Each command's id is fixed once by the Command constructor, and
 * subclasses add only payload fields. A handler receives the base Command and casts it to the
 * subclass it expects; WaveCalloutManager, for example, casts to CommandUnitLaunchedFromWave to
 * read the rail. UserCommand adds a player id and a local timestamp, both captured at
 * construction.
 */
using System;
using UnityEngine;

/// <summary>
/// Base for every command; it carries only the id that listeners are keyed on.
/// </summary>
public class Command
{
	/// <summary>
	/// the id of this command
	/// </summary>
	private CommandId _commandId;

	/// <summary>
	/// Simple command constructor
	/// </summary>
	public Command(CommandId id)
	{
		CommandType = id;
	}

	/// <summary>
	/// The setter is private, so the id cannot change after construction and a command always
	/// matches the id it was registered under.
	/// </summary>
	public CommandId CommandType
	{
		get { return _commandId; }
		private set { _commandId = value; }
	}
}

public class UserCommand : Command
{
	private int _playerId;

	private DateTime _timestamp;

	/// <summary>
	/// Records DateTime.Now, which is local time rather than UTC, so timestamps made on different
	/// machines are not directly comparable.
	/// </summary>
	public UserCommand(int playerId, CommandId commandId) : base(commandId)
	{
		_playerId = playerId;
		_timestamp = DateTime.Now;
	}

	/// <summary>
	/// This overload leaves _playerId at its default of 0. Commands built through it report
	/// PlayerId 0, including CommandUnitLaunchedFromWave, CommandWaveChanged and CommandPaused.
	/// </summary>
	public UserCommand(CommandId commandId) : base(commandId)
	{
		_timestamp = DateTime.Now;
	}

	public int PlayerId
	{
		get { return _playerId; }
	}

	public DateTime TimeStamp
	{
		get { return _timestamp; }
	}
}

public class CommandLoadLevel : UserCommand
{
	private string _levelName;

	private int _levelNum;

	private int _stageNum;

	public CommandLoadLevel(string levelName, int levelNumber, int stageNumber) : base(CommandId.LoadLevel)
	{
		_levelName = levelName;
		_levelNum = levelNumber;
		_stageNum = stageNumber;
	}

	public string LevelName
	{
		get { return _levelName; }
	}

	public int LevelNumber
	{
		get { return _levelNum; }
	}

	public int StageNumber
	{
		get { return _stageNum; }
	}
}

public class CommandRequestLevelData : UserCommand
{
	private string _levelName;

	private int _levelNum;

	private int _levelId;

	private string _levelTitle;

	public CommandRequestLevelData(string levelName, int levelNumber, int levelId, string levelTitle) : base(CommandId.RequestLevelData)
	{
		_levelName = levelName;
		_levelNum = levelNumber;
		_levelId = levelId;
		_levelTitle = levelTitle;
	}

	public string LevelName
	{
		get { return _levelName; }
	}

	public int LevelNumber
	{
		get { return _levelNum; }
	}

	public int LevelId
	{
		get { return _levelId; }
	}

	public string LevelTitle
	{
		get { return _levelTitle; }
	}
}

public class CommandSpawnSavior : UserCommand
{
	public readonly TeamSaviorInfo saviorInfo;

	public readonly Vector3 spawnLocation;

	/// <summary>
	/// Without an explicit location, spawnLocation is Vector3.zero. A receiver cannot tell that
	/// apart from a real spawn at the origin.
	/// </summary>
	public CommandSpawnSavior(int playerId, TeamSaviorInfo saviorInfo) : base(playerId, CommandId.SpawnSavior)
	{
		this.saviorInfo = saviorInfo;
		spawnLocation = Vector3.zero;
	}

	public CommandSpawnSavior(int playerId, TeamSaviorInfo saviorInfo, Vector3 spawnLocation) : base(playerId, CommandId.SpawnSavior)
	{
		this.saviorInfo = saviorInfo;
		this.spawnLocation = spawnLocation;
	}
}

/// <summary>
/// Adds the rail id to the savior spawn. The location still passes through the base constructor.
/// </summary>
public class CommandSpawnRailSavior : CommandSpawnSavior
{
	public readonly int spawnRailId;

	public CommandSpawnRailSavior(int playerId, TeamSaviorInfo saviorInfo, int spawnRailId, Vector3 spawnLocation) :
		base(playerId, saviorInfo, spawnLocation)
	{
		this.spawnRailId = spawnRailId;
	}
}

public class CommandSpawnGroundSavior : CommandSpawnSavior
{
	public readonly Quaternion spawnRot;

	/// <summary>
	/// There is no rotation parameter, so spawnRot is always Quaternion.identity.
	/// </summary>
	public CommandSpawnGroundSavior(int playerId, TeamSaviorInfo saviorInfo, Vector3 spawnLocation) : base(playerId, saviorInfo,
		spawnLocation)
	{
		spawnRot = Quaternion.identity;
	}
}

public class CommandSaviorFinished : UserCommand
{
	public SaviorType finishingSavior;

	public CommandSaviorFinished(int playerIdNum, SaviorType savior) : base(playerIdNum, CommandId.SaviorFinished)
	{
		finishingSavior = savior;
	}
}

public class CommandSpawnTower : UserCommand
{
	/// <summary>
	/// Paired with towerId, which identifies the foundation the tower is placed on, not the tower
	/// itself.
	/// </summary>
	public EntityType towerType;

	/// <summary>
	/// the tower foundation id that we want to put them on
	/// </summary>
	public int towerId;

	public CommandSpawnTower(int playerId, int towerFoundationId, EntityType towerType) : base(playerId, CommandId.SpawnTower)
	{
		towerId = towerFoundationId;
		this.towerType = towerType;
	}
}

public class CommandSpawnUnit : UserCommand
{
	public int playerNum;

	public EntityType _unitToSpawn;

	public int railToSpawnOn;

	/// <summary>
	/// When you buy guys you want the guy closest to the deploy tile, to move to the new rail
	/// </summary>
	public int closestRailToDeployArea;

	public bool useMoney;

	/// <summary>
	/// closestRailId defaults to -1 when no deploy-area rail is given. useCurrency defaults to
	/// true, so a spawn costs money unless a caller opts out.
	/// </summary>
	public CommandSpawnUnit(int playerIdNum, EntityType unitToSpawn, int spawnRailId, int closestRailId = -1, bool useCurrency = true)
		: base(playerIdNum, CommandId.SpawnUnit)
	{
		// Holds the same value that the base constructor stores as PlayerId.
		playerNum = playerIdNum;
		_unitToSpawn = unitToSpawn;
		railToSpawnOn = spawnRailId;
		closestRailToDeployArea = closestRailId;
		useMoney = useCurrency;
	}
}

public class CommandUnitLaunchedFromWave : UserCommand
{
	/// <summary>
	/// WaveCalloutManager compares this against its railBeingDisplayed. Only the manager for the
	/// matching rail flies off its first callout and shows the next waiting one; every other
	/// manager ignores the command.
	/// </summary>
	public int _spawnRail;

	public CommandUnitLaunchedFromWave(int railSpawned) : base(CommandId.UnitLaunchedFromWave)
	{
		_spawnRail = railSpawned;
	}
}


/// <summary>
/// Carries no payload. WaveInfoContainer reacts to the id alone: it stamps the time and schedules
/// ActivateWave after waveDisplayDelay, reading the current wave from BattleManager itself.
/// </summary>
public class CommandWaveChanged : UserCommand
{
	public CommandWaveChanged() : base(CommandId.WaveChanged) {

	}
}

public class CommandChangePlayerGold : UserCommand
{
	public int goldChange;

	public int goldTickChange;

	/// <summary>
	/// goldTickChange defaults to 0, so a one-off gold change leaves the tick amount untouched.
	/// </summary>
	public CommandChangePlayerGold(int playerIdNum, int goldChange, int goldTickChange = 0)
		: base(playerIdNum, CommandId.ChangePlayerGold)
	{
		this.goldChange = goldChange;
		this.goldTickChange = goldTickChange;
	}
}

public class CommandChangeTeamGold : UserCommand
{
	public int teamId;

	public int goldChange;

	public int goldTickChange;

	/// <summary>
	/// playerIdNum goes to the base as the acting player, while teamIdNum names the team whose gold
	/// changes.
	/// </summary>
	public CommandChangeTeamGold(int playerIdNum, int teamIdNum, int goldChange, int goldTickChange = 0)
		: base(playerIdNum, CommandId.ChangeTeamGold)
	{
		this.goldChange = goldChange;
		this.goldTickChange = goldTickChange;
		teamId = teamIdNum;
	}
}

public class CommandCantAfford : UserCommand
{
	public CommandCantAfford() : base(CommandId.CantAfford)
	{

	}
}

public class CommandUnitCreated : UserCommand
{
	public EntityMovement unitCreated;

	public CommandUnitCreated(int playerIdNum, EntityMovement unit) : base(playerIdNum, CommandId.UnitCreated) {
		unitCreated = unit;
	}
}

public class CommandUnitDestroyed : UserCommand
{
	public EntityMovement unitDestroyed;

	public CommandUnitDestroyed(int playerIdNum, EntityMovement unit) : base(playerIdNum, CommandId.UnitDestroyed) {
		unitDestroyed = unit;
	}
}

public class CommandTowerCreated : UserCommand
{
	public EntityTower towerCreated;

	public CommandTowerCreated(int playerIdNum, EntityTower tower) : base(playerIdNum, CommandId.TowerCreated)
	{
		towerCreated = tower;
	}
}

public class CommandPlayerCapturedTower : UserCommand
{
	public CommandPlayerCapturedTower() : base(CommandId.PlayerCapturedTower)
	{

	}
}


public class CommandTowerDestroyed : UserCommand
{
	public EntityTower towerDestroyed;

	public CommandTowerDestroyed(int playerIdNum, EntityTower tower) : base(playerIdNum, CommandId.TowerDestroyed)
	{
		towerDestroyed = tower;
	}
}

public class CommandTowerControlChanged : UserCommand
{
	public int towerFoundationId;

	public CommandTowerControlChanged(int playerIdNum, int towerId) : base(playerIdNum, CommandId.TowerControlChanged)
	{
		towerFoundationId = towerId;
	}
}

/// <summary>
/// Both flags travel together, so a sender must restate the zoom lock when it changes only the
/// movement lock, and the other way round.
/// </summary>
public class CommandLockCameraControls : UserCommand
{
	public bool lockMovement;

	public bool lockZoom;

	public CommandLockCameraControls(bool lockCamMove, bool lockCamZoom) : base(CommandId.LockCameraControls)
	{
		lockMovement = lockCamMove;
		lockZoom = lockCamZoom;
	}
}

public class CommandFailedSaviorLocation : UserCommand
{
	public Vector3 location;

	public CommandFailedSaviorLocation(int playerIdNum, Vector3 failedLocation) : base(playerIdNum, CommandId.FailedSaviorLocation)
	{
		location = failedLocation;
	}
}

public class CommandPaused : UserCommand
{
	public CommandPaused() : base(CommandId.Pause)
	{

	}
}

public class CommandSaviorTargetLocation : UserCommand
{
	public Vector3 location;

	public float time;

	/// <summary>
	/// targetTime is stored unchanged as time. The class itself does no conversion or validation of
	/// it.
	/// </summary>
	public CommandSaviorTargetLocation(int playerIdNum, Vector3 targetLocation, float targetTime) : base(playerIdNum,
		CommandId.SaviorTargetLocation)
	{
		location = targetLocation;
		time = targetTime;
	}
}

public class CommandBattleStart : UserCommand
{
	public CommandBattleStart() : base(CommandId.BattleStart)
	{

	}
}
