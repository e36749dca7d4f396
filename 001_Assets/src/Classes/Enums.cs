/*
 * Shared enums and small helpers of the game: entity and unit types, command ids, layers,
 * currencies, AI and battle-result kinds, bullet travel and buff types, and a serializable clump
 * record. Most enums number from 0 in declaration order, so a member's value depends on its
 * position. Layer is the exception: it starts at 11 and aliases Player1 and Player2 onto the two
 * unit layers. Two extension classes turn a Layer into its mask bit and a CurrencyType into its
 * name.
 */
using UnityEngine;

// The entity types: Elf 0-12, Rock 13-23, Human 24-140 (Utils.EntityPartOfRace); a unit's upgrade levels follow it
// (unitType + (level - 1)); TeamData.unitCounts and the aggro table hold 144 of them.
public enum EntityType
{
	/// <summary>
	/// ElfMelee is 0. Counting on, NumTypes falls at 144 and None at 145, so None lies outside any
	/// array of NumTypes entries.
	/// </summary>
	ElfMelee, ElfMelee2, ElfRanged, ElfRanged2, ElfMage, ElfMage2,
	ElfBear, ElfTreeman, ElfMeleeTutorial, ElfRangedTutorial, ElfCastle, ElfCastleCannon,
	ElfSpawnCrystal,
	RockMelee, RockMelee2, RockRanged, RockRanged2, RockTank, RockTank2,
	RockKamikaze, RockGeomancer, RockCastle, RockCastleCannon, RockSpawnCrystal,
	/// <summary>
	/// Human units run nine levels: HumanPikeman is 24, so level 3 gives 24 + 2 = 26, which is
	/// HumanPikeman3. Catapults and towers run eight levels, and the catapult starts at
	/// HumanCatapult1.
	/// </summary>
	HumanPikeman, HumanPikeman2, HumanPikeman3, HumanPikeman4, HumanPikeman5, HumanPikeman6,
	HumanPikeman7, HumanPikeman8, HumanPikeman9, HumanMusketeer, HumanMusketeer2, HumanMusketeer3,
	HumanMusketeer4, HumanMusketeer5, HumanMusketeer6, HumanMusketeer7, HumanMusketeer8, HumanMusketeer9,
	HumanWizard, HumanWizard2, HumanWizard3, HumanWizard4, HumanWizard5, HumanWizard6,
	HumanWizard7, HumanWizard8, HumanWizard9, HumanTank, HumanTank2, HumanTank3,
	HumanTank4, HumanTank5, HumanTank6, HumanTank7, HumanTank8, HumanTank9,
	HumanMaurader, HumanMaurader2, HumanMaurader3, HumanMaurader4, HumanMaurader5, HumanMaurader6,
	HumanMaurader7, HumanMaurader8, HumanMaurader9, HumanSaboteur, HumanSaboteur2, HumanSaboteur3,
	HumanSaboteur4, HumanSaboteur5, HumanSaboteur6, HumanSaboteur7, HumanSaboteur8, HumanSaboteur9,
	HumanCatapult1, HumanCatapult2, HumanCatapult3, HumanCatapult4, HumanCatapult5, HumanCatapult6,
	HumanCatapult7, HumanCatapult8, HumanArcherTower, HumanArcherTower2, HumanArcherTower3, HumanArcherTower4,
	HumanArcherTower5, HumanArcherTower6, HumanArcherTower7, HumanArcherTower8, HumanCannonTower, HumanCannonTower2,
	HumanCannonTower3, HumanCannonTower4, HumanCannonTower5, HumanCannonTower6, HumanCannonTower7, HumanCannonTower8,
	HumanCatapultTower, HumanCatapultTower2, HumanCatapultTower3, HumanCatapultTower4, HumanCatapultTower5, HumanCatapultTower6,
	HumanCatapultTower7, HumanCatapultTower8, HumanBallistaTower, HumanBallistaTower2, HumanBallistaTower3, HumanBallistaTower4,
	HumanBallistaTower5, HumanBallistaTower6, HumanBallistaTower7, HumanBallistaTower8, HumanFletcherTower, HumanFletcherTower2,
	HumanFletcherTower3, HumanFletcherTower4, HumanFletcherTower5, HumanFletcherTower6, HumanFletcherTower7, HumanFletcherTower8,
	HumanMageTower, HumanMageTower2, HumanMageTower3, HumanMageTower4, HumanMageTower5, HumanMageTower6,
	HumanMageTower7, HumanMageTower8, HumanMusketeerTutorial, HumanPikemanTutorial, HumanWizardTutorial, HumanTowerStone,
	HumanCastle, HumanCastleCannon, HumanSpawnCrystal,
	/// <summary>
	/// These three are 141 to 143, past the Human range.
	/// </summary>
	Entity, SaviorEntity, SaviorTrollTruck,
	NumTypes,
	None
}

// CommandController keeps a table of 59 actions indexed by these.
public enum CommandId
{
	/// <summary>
	/// Values follow declaration order from 0, so inserting an id shifts every later id and
	/// anything indexed by them.
	/// </summary>
	IntroStart, IntroSkip, IntroEnd, ReadySetGoFinished, BattleStart, Pause, OutroStart, BattleEnd, PlayerDefeated, BattleRestart, LevelCleanUp,
	LoadLevel, RequestLevelData, StageSelected, StageComplete, TitleScreenStart, WorldMapStart, WorldMapMoveCameraToPoint, PlayerLevelUp,
	SpawnUnit, SpawnUnitNanny, UnitCreated, UnitDestroyed, UnitDragSwitch, UnitLaunchedFromWave, WaveChanged, KillUnit, KillAllUnits,
	SpawnTower, TowerCreated, TowerDestroyed, TowerControlChanged, PlayerCapturedTower,
	SpawnSavior, SaviorTargetLocation, FailedSaviorLocation, SaviorFinished, SaviorCostDeducted, ResetSaviorTimers,
	ChangePlayerGold, ChangeTeamGold, CantAfford, SyncEconomyUi, CurrencyChange,
	ResourceClickerSpawned, ClickerFinished, DrawResourceClicker, HideResourceClicker,
	CameraFinishedAutoMove, LockCameraControls, BattleUIButtonDrawn, TutorialMustClickToSpawn, HighlightEnded, DisableTutorialDialog, DebugTest
}

public enum DamageType
{
	Melee, Ranged, Magic, Heal, None
}

public enum RaceType
{
	Elf, Rock, Human, None
}

// The names are the "Type" column of the unit sheet; NumTypes is EntityType.NumTypes (AiSpawnUnitAction casts one to the other).
public enum UnitType
{
	Unit, Tower, Castle,
	/// <summary>
	/// Equals 144; Unit, Tower and Castle are 0, 1 and 2.
	/// </summary>
	NumTypes = EntityType.NumTypes
}

public enum DifficultyType
{
	Easy, Med, Hard, SinglePlayer, None
}

// Unity layers of the battle (layer 10 is the UI).
public enum Layer
{
	/// <summary>
	/// The team layers are 11 to 17 in order; Player1 and Player2 are aliases with the same values
	/// as TeamZeroUnits and TeamOneUnits.
	/// </summary>
	TeamZeroUnits = 11, TeamOneUnits, TeamZeroTowers, TeamOneTowers, TeamZeroCastle, TeamOneCastle, AttackBarrier,
	Player1 = TeamZeroUnits, Player2 = TeamOneUnits
}

public static class LayerExtensions
{
	public static int GetBit(this Layer layer)
	{
		// Shifts 1 left by the layer number to get its mask bit; for example, TeamOneTowers (14)
		// gives 16384. Several bits can be combined with |.
		return 1 << (int)layer;
	}
}

public enum SlotType
{
	Free, Premium, Unit, PremiumSavior, None
}

public enum UnitStatType
{
	Attack, Health, Range, Armor, Crush, AttackSpeed
}

public enum SaviorEffectType
{
	None, Damage, Buff, Debuff, Blockade, Thinning
}

public enum SaviorDeploymentType
{
	Rail, Ground, PlayerCastle
}

// The virtual currencies of the PlayFab title: gems and gold.
public enum CurrencyType
{
	GE, GO
}

public static class CurrencyTypeExtensions
{
	public static string enumToStr(this CurrencyType type)
	{
		// Returns the member name, so GE gives "GE"; renaming a member changes this string.
		return type.ToString();
	}
}

public enum WinScreenUnlockType
{
	Nothing, Unit, Savior
}

public enum PlayerDataScope
{
	Cloud
}

public enum SaveLocations
{
	ANALYTICS
}

public enum JsonSerializeMode
{
	MarkedOnly
}

public enum Paths
{
	BATTLE
}

public enum Layers
{
	GAMEPLAY
}

public static class StateMachineId
{
	public const string BattleControl = "BattleControl";
}

public enum AggroType
{
    SameRail,
    AcrossRailsSquare,
    Radius
}

public enum BattleLoseReason
{
    outOfTime,
    castleDestroyed,
}

public enum BattleLoseSuggestion
{
    /// <summary>
    /// Starts explicitly at 0, so the eight suggestions are 0 to 7.
    /// </summary>
    spawnMoreTroops = 0,
    upgradeUnits,
    useMoreSaviors,
    rememberRPS,
    utilizeRange,
    useMorePaidSaviors,
    useFodderUnits,
    buyMoreGravite
}

public enum BattleTextColor
{
    normal,
    action,
    special,
    story,
    warning,
    /// <summary>
    /// Equals 5, the number of colors declared before it.
    /// </summary>
    numTypes
}

public enum BuffType
{
    DamageBoost,
    SpeedBoost,
    Slow,
    NumOfTypes,
    /// <summary>
    /// An alias of NumOfTypes, which is 3, the number of buffs declared above it.
    /// </summary>
    Count = NumOfTypes
}

public enum BulletTravelTypes
{
    AlreadyThere,
    AlreadyThereDelayed,
    TravelStraightToTarget,
    StartAtTarget,
    TravelMortarToTarget,
    TravelMortarToLocation,
    TravelMissileToTarget,
    TravelMeteorToTarget,
    StartAtOwner
}

public enum CalloutMaskShape
{
    Circle,
    Rectangle
}

[System.Serializable]
public struct CircleClump
{
    public float centerPercentage;
    public Vector3 centroidOfCircles;
    public int circleCount;
    public int layerOfClump;
    public float clumpWidth;
}
