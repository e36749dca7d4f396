using System.Globalization;
using UnityEngine;
using Xunit;

// The game's rules come from the shipped data files, read by PersistentDataManager and DataProvider as the
// Global scene wakes them, and parsed by the game's spreadsheet rules.
public class GameDataTests
{
	[Fact]
	public void ShippedFilesAnswerWhatTheySay()
	{
		World.Reset();
		Application.LoadLevel("Global");
		EngineHost.Step(2);
		PersistentDataManager data = PersistentDataManager.Instance;

		EntitySpawnableData pikeman;
		// This fills the out variable from the shared data of HumanPikeman2, whose cost is 50.
		data.GetEntitySharedData(EntityType.HumanPikeman2, out pikeman);
		Assert.Equal(50, pikeman.cost);

		// Level 0, stage 1 is the second of the level's two stages, and its last.
		PersistentLevelData stage = data.GetLevelData(0, 1);
		Assert.Equal(250, stage.player1StartingGold);
		Assert.Equal(RaceType.Elf, stage.player2Race);
		Assert.True(stage.player1AvailableSaviors.CanSpawn(SaviorType.TrollTruck));
		Assert.Contains("Level0 wave 1", stage.wavesData);
		Assert.Equal(2, data.GetAllStagesInLevel(0).Length);

		// The table is not symmetric: swapping the two damage types gives 1.5 one way and 0.75 the
		// other.
		Assert.Equal(1.5f, data.GetWeaknessValue(DamageType.Melee, DamageType.Magic));
		Assert.Equal(0.75f, data.GetWeaknessValue(DamageType.Magic, DamageType.Melee));

		SaviorBaseData oaf;
		data.GetSaviorSharedData(SaviorType.Oaf, out oaf);
		Assert.Equal(SaviorEffectType.Blockade, oaf.effectType);

		UpgradeDataProvider upgrades = DataProvider.Instance.UpgradeData;
		// Step 1 up from HumanPikeman is HumanPikeman2. Any level of the line maps back to
		// HumanPikeman as its base.
		Assert.Equal(EntityType.HumanPikeman2, upgrades.GetUpgradeType(EntityType.HumanPikeman, 1));
		Assert.Equal(EntityType.HumanPikeman, upgrades.GetBaseType(EntityType.HumanPikeman4));
		Assert.Equal(250, upgrades.GetCostOfLevelUpgrade(EntityType.HumanPikeman, 3));
		Assert.True(DataProvider.Instance.LevelData.GetStageInfo(0, 1).isLastStageInLevel);
	}

	// A unit's local data is its shared data clamped by the difficulty columns of its row (ElfMelee: bulletPower 12,
	// clamped to 0..9 on Easy); a single player battle is not clamped.
	[Fact]
	public void DifficultyClampsLocalData()
	{
		World.Reset();
		Application.LoadLevel("Global");
		EngineHost.Step(2);

		var easy = new BulletBaseLocalData();
		PersistentDataManager.Instance.GetEntityLocalData(EntityType.ElfMelee, easy, new LocalDataParams { difficulty = DifficultyType.Easy });
		var single = new BulletBaseLocalData();
		PersistentDataManager.Instance.GetEntityLocalData(EntityType.ElfMelee, single, new LocalDataParams { difficulty = DifficultyType.SinglePlayer });
		// 12 clamped to the Easy range 0..9 gives 9. SinglePlayer keeps 12.
		Assert.Equal(9f, easy.bulletPower);
		Assert.Equal(12f, single.bulletPower);
	}

	// On a phone whose language writes decimals with a comma, the data files' decimals read the same: a weakness
	// (0.75) and a unit's armor (HumanTank 0.35).
	[Fact]
	public void DecimalsReadTheSameInEveryLanguage()
	{
		// This is an invariant-culture clone with comma decimals and dot grouping. Under it, a
		// file's "0.75" read by the current culture would not come out as 0.75.
		var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		// The culture is restored in finally, so a failing assert does not leave the comma culture
		// for other tests.
		CultureInfo before = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = comma;
		try
		{
			// The scene loads inside the try, so the data files are parsed while the comma culture
			// is current.
			World.Reset();
			Application.LoadLevel("Global");
			EngineHost.Step(2);
			Assert.Equal(0.75f, PersistentDataManager.Instance.GetWeaknessValue(DamageType.Magic, DamageType.Melee));
			var tank = new EntityHealthLocalData();
			PersistentDataManager.Instance.GetEntityLocalData(EntityType.HumanTank, tank, new LocalDataParams { difficulty = DifficultyType.SinglePlayer });
			Assert.Equal(0.35f, tank.maxArmor);
		}
		finally
		{
			CultureInfo.CurrentCulture = before;
		}
	}

	class Row
	{
		public string name;
		public int count;
		public float[] speeds;
		public RaceType race;
		public Vector2 range;
		/// <summary>
		/// The sheet has no column for this field, so it must keep 7.
		/// </summary>
		public float missing = 7f;
	}

	// Commas inside brackets do not split a cell; arrays, enums and vectors parse; a field with no column keeps its
	// value, and "name" takes the row's id.
	[Fact]
	public void SpreadsheetRulesFillObjects()
	{
		var sheet = new SpreadsheetData();
		// "(1,2.5)" and "(0,1.5)" keep their commas inside brackets, so the row has five cells,
		// not seven.
		SpreadsheetData.ParseCsvFromString("Id,count,speeds,race,range\nfirst,3,(1,2.5),rock,(0,1.5)\n",
			new CsvReadParams(), sheet);
		var row = new Row();
		// The file's id is "first" and it is found as "FIRST". name takes the id as passed, and
		// "rock" reads as RaceType.Rock.
		sheet.FillObject("FIRST", row);

		Assert.Equal("FIRST", row.name);
		Assert.Equal(3, row.count);
		Assert.Equal(new[] { 1f, 2.5f }, row.speeds);
		Assert.Equal(RaceType.Rock, row.race);
		Assert.Equal(new Vector2(0, 1.5f), row.range);
		Assert.Equal(7f, row.missing);
	}
}
