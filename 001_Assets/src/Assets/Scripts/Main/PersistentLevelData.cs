/*
 * Describes the setup of one stage: its scene, music variation, AI brain, each side's race,
 * economy, unit cap, castle health, and the entities and saviors each side may spawn. The stage's
 * progress, such as lock state, high score, stars, payouts and rewards, lives in the nested
 * StageDetails record. Read-only properties expose that record, and the setter methods change it.
 * Every per-player getter returns player 1's field for id 0 and player 2's field for any other id,
 * including negative ids.
 */
using System;
using UnityEngine;

[Serializable]
public class PersistentLevelData
{
	public string sceneName;

	public string stageDisplayName;

	/// <summary>
	/// Created together with the object, so the properties and setters below have a record to work
	/// on.
	/// </summary>
	public StageDetails stageRecord = new StageDetails();

	/// <summary>
	/// Range limits the Inspector slider for this int to the values 0 through 3.
	/// </summary>
	[Range(0f, 3f)]
	public int battleMusicVariation;

	public string aiBrainType = "default";

	public RaceType player1Race;

	public RaceType player2Race;

	public string wavesData = string.Empty;

	public float battleTimeLimit = 300f;

	public float economyPayRate = 12f;

	public int player1UnitCap = 50;

	public int player1StartingGold = 10000;

	public int player1GoldPerTick = 15;

	public int player2UnitCap = 50;

	/// <summary>
	/// By default player 2 starts with a tenth of player 1's gold, 1000 against 10000, while both
	/// sides earn the same 15 gold per tick.
	/// </summary>
	public int player2StartingGold = 1000;

	public int player2GoldPerTick = 15;

	public bool Player1SetCastleHealth;

	public int Player1SetCastleHealthPoints = 100;

	public int Player1SetCastleHealthMax = 100;

	public bool Player2SetCastleHealth;

	public int Player2SetCastleHealthPoints = 100;

	public int Player2SetCastleHealthMax = 100;

	public bool AllowSaboteurSpawn;

	public PlayableEntitiesList player1AvailableEntities;

	public PlayableSaviorsList player1AvailableSaviors;

	public PlayableEntitiesList player2AvailableEntities;

	public PlayableSaviorsList player2AvailableSaviors;

	public int LevelNumber => stageRecord.levelNumber;

	public int StageNumber => stageRecord.stageNumber;

	public int DifficultyNumber => stageRecord.difficultyNumber;

	public int InitialGoldPayout => stageRecord.initialGoldPayOut;

	public int PersistentGoldPayout => stageRecord.persistentGoldPayout;

	public int ExperiencePayout => stageRecord.experiencePayOut;

	public int MinGraviteReward => stageRecord.minGraviteReward;

	public int MaxGraviteReward => stageRecord.maxGraviteReward;

	public void LockStage()
	{
		// The lock state is stored as an int, with 1 meaning locked and 0 meaning unlocked.
		stageRecord.isLocked = 1;
	}

	public void UnlockStage()
	{
		stageRecord.isLocked = 0;
	}

	public void SetHighScore(int highScore)
	{
		stageRecord.highScore = highScore;
	}

	public void SetUnlockedStars(int starsUnlocked)
	{
		stageRecord.starsUnlocked = starsUnlocked;
	}

	public void SetJustUnlocked(bool state)
	{
		stageRecord.justUnlocked = state;
	}

	public int GetTeamUnitCap(int playerId)
	{
		if (playerId == 0)
		{
			return player1UnitCap;
		}
		return player2UnitCap;
	}

	public RaceType GetTeamRace(int playerId)
	{
		if (playerId == 0)
		{
			return player1Race;
		}
		return player2Race;
	}

	public int GetTeamStartingGold(int playerId)
	{
		if (playerId == 0)
		{
			return player1StartingGold;
		}
		return player2StartingGold;
	}

	public int GetTeamGoldPerTick(int playerId)
	{
		if (playerId == 0)
		{
			return player1GoldPerTick;
		}
		return player2GoldPerTick;
	}

	/// <summary>
	/// The matching available list must be assigned before this is called, or the call throws a
	/// NullReferenceException.
	/// </summary>
	public bool CanPlayerSpawnEntity(int playerId, EntityType type)
	{
		if (playerId == 0)
		{
			return player1AvailableEntities.CanSpawn(type);
		}
		return player2AvailableEntities.CanSpawn(type);
	}

	public bool CanPlayerSpawnSavior(int playerId, SaviorType type)
	{
		if (playerId == 0)
		{
			return player1AvailableSaviors.CanSpawn(type);
		}
		return player2AvailableSaviors.CanSpawn(type);
	}

	/// <summary>
	/// Counts list entries, so a type that appears twice in the list is counted twice.
	/// </summary>
	public int NumSpawnableEntities(int playerId)
	{
		if (playerId == 0)
		{
			return player1AvailableEntities.NumPlayable;
		}
		return player2AvailableEntities.NumPlayable;
	}

	public int NumSpawnableSaviors(int playerId)
	{
		if (playerId == 0)
		{
			return player1AvailableSaviors.NumPlayable;
		}
		return player2AvailableSaviors.NumPlayable;
	}
}
