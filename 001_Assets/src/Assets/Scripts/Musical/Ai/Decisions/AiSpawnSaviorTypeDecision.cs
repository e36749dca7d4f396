using UnityEngine;
using System;
using System.Collections.Generic;

public class AiSpawnSaviorTypeDecision : AiDecisionBase<SpawnSaviorDecision>
{
	List<SaviorEffectType> possibleTypes = new List<SaviorEffectType>();
	
	int numEnemyClumpsOnRail;
	int numPlayerClumpsOnRail;
	
	int numNeutralClumpsOnRail;
	
	int numSkirmishClusters;
	
	int playerUnitLayer;
	int enemyUnitLayer;
	
	bool bailOut;
	
	public AiSpawnSaviorTypeDecision()
		: base(new AiSpawnSaviorRailDecision())
	{
	}
	
	public override void Initialize(AiBrain controllingBrain, Action<SpawnSaviorDecision> decisionReturnCallback)
	{
		base.Initialize(controllingBrain, decisionReturnCallback);
		
		playerUnitLayer = (int)SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(brain.playerId).unitLayer;
		enemyUnitLayer = (int)SingletonMonobehavior<BattleManager>.Instance.GetPlayerEnemyTeamData(brain.playerId).unitLayer;
		
		AddHeuristic(1, AiFunc_MostEnemiesOnRail, true);
		AddHeuristic(1, AiFunc_FavorEnemyForInvasion, true);
	}
	
	private void InitDecisions()
	{
		possibleTypes.Clear();
		
		TeamData team = SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(brain.playerId);
		
		for(int i = 0; i < team.availableSaviors.Length; i++)
		{
			TeamSaviorInfo info = team.availableSaviors[i];
			
			// Duplicates are skipped so each effect type gets exactly one ranking slot.
			if(!possibleTypes.Contains(info.effectType))
			{
				possibleTypes.Add(info.effectType);
			}
		}
		
		// There is always an option to not to spawn a type of savior.
		possibleTypes.Add(SaviorEffectType.None);
		
		// Both arrays are sized to possibleTypes so each ranking index matches the effect type at
		// that index.
		decisionRankings = new float[possibleTypes.Count];
		tempDecisionRankings = new float[possibleTypes.Count];
	}
	
	protected override void StartDeciding ()
	{
		base.StartDeciding();
		
		SpawnSaviorDecision decisionSoFar = GetDecisionSoFar();
		
		bailOut = false;
		
		// See if the rail can support an (additional) savior, or if one is active at all.
		int railId = decisionSoFar.railId;
		
		bool hasAnySaviors = SingletonMonobehavior<RailManager>.Instance.RailActive(railId);
		
		if(hasAnySaviors)
		{
			// InitDecisions is skipped here, so possibleTypes and the ranking arrays keep their
			// previous contents. The final decision returns None/None.
			bailOut = true;
			return;
		}
		
		// Only find possible savior types once we know we can actually spawn one on the rail.
		InitDecisions();
		
		GenericBattleData bd = SingletonMonobehavior<BattleManager>.Instance.GetBattleData();
		
		CircleClump[] clumpArray = BattleManager.GetClumpDetectArray();
		
		numEnemyClumpsOnRail = SingletonMonobehavior<RailManager>.Instance.CircleClumpsOnRail(railId,
			bd.clumpDetectUnitCount,
			bd.clumpDetectPathWidth,
			clumpArray,
			(1 << enemyUnitLayer) | (1 << playerUnitLayer));
		
		numNeutralClumpsOnRail = 0;
		numPlayerClumpsOnRail = 0;
		
		// numEnemyClumpsOnRail holds every clump found on either layer. Enemy-layer clumps are
		// counted into numNeutralClumpsOnRail and player-layer clumps into numPlayerClumpsOnRail.
		for (int i = 0; i < numEnemyClumpsOnRail; i++)
		{
		
			CircleClump clump  = clumpArray[i];
			
			if(clump.layerOfClump == enemyUnitLayer)
			{
				numNeutralClumpsOnRail++;
			}
			else if(clump.layerOfClump == playerUnitLayer)
			{
				numPlayerClumpsOnRail++;
			}
		}
		
		numSkirmishClusters = 0;
		
		// Only neighbouring entries in the detection array are compared, so n clumps give at most
		// n-1 skirmishes.
		for(
			int i = 1;
			i < numEnemyClumpsOnRail;
			i++
		)
		{
			
			
			CircleClump previousClump = clumpArray[i - 1];
			CircleClump currentClump = clumpArray[i];
			
			// If two units are adjacent to each other and of different layers, they might be in combat.
	
			if(previousClump.layerOfClump == currentClump.layerOfClump)
			{
				continue;
			}
			
			float clumpDistance = Vector3.Distance(previousClump.centroidOfCircles, currentClump.centroidOfCircles);
		
			// For example, widths 4 and 2 with a max distance of 1 give 2 + 1 + 1 = 4.
			float requiredDistance = previousClump.clumpWidth * 0.5f + currentClump.clumpWidth * 0.5f + bd.skirmishDetectClumpMaxDistance;
			
			if(clumpDistance < requiredDistance)
			{
				numSkirmishClusters++;
			}
		}
	}
	
	protected override void ModifyByDifficulty(float[] rankings)
	{
	}
	
	protected override void GetFinalDecisionFromRankings(ref SpawnSaviorDecision decision)
	{
	
		// Default value at the beginning.
		decision.effectType = SaviorEffectType.None;
		decision.type = SaviorType.None;
	
		
		if(bailOut)
		{
			return;
		}
		
		// A result of -1 leaves effectType at None.
		int randomType = UtilsMath.RandomFrequencyTable(decisionRankings);
	
		if(randomType != -1)
		{
			
			decision.effectType = possibleTypes[randomType];
			
			
		}
		
		
		// At the end of this function, we need to randomly pick an available savior in the player's team
		// to respond to this decision. There can be multiple types of saviors in a team, and only one
		// of a certain type/rarity but they should all have a chance of being picked.
		
		// The first thing we need to do is count how many different types of the effect
		// we've chosen to spawn the player has.
		
		int numTypeChosen = 0;
		
		TeamData playerData = SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(brain.playerId);
		for(int i = 0; i < playerData.availableSaviors.Length; i++)
		{
			TeamSaviorInfo saviorInfo = playerData.availableSaviors[i];
			
			if(saviorInfo.effectType == decision.effectType)
			{
				numTypeChosen++;
			}
		}
		
		// The upper bound is exclusive, so three matches give 0 to 2. With no matches the loop
		// below finds nothing and type stays None.
		int randomChosenIndex = UnityEngine.Random.Range(0, numTypeChosen);
		
		int currentCountOfSavior = 0;
		
		for(int i = 0; i < playerData.availableSaviors.Length; i++)
		{
			TeamSaviorInfo saviorInfo = playerData.availableSaviors[i];
			
			if(saviorInfo.effectType == decision.effectType)
			{
				// Taking the randomChosenIndex-th match gives every matching savior an equal
				// chance, duplicates included.
				if(currentCountOfSavior == randomChosenIndex)
				{
					decision.type = saviorInfo.saviorType;

					return;
				}
			
				currentCountOfSavior++;
			}
		}
		
		decision.type = SaviorType.None;
	}
	
	
	float AiFunc_MostEnemiesOnRail(float[] rankings)
	{
		bool multipleEnemies = numNeutralClumpsOnRail > 1;
		
		if(multipleEnemies)
		{
			// The rankings are left unwritten on this early return.
			return Single.MinValue;
		}
		
		for(
			int i = 0;
			i < rankings.Length;
			i++
		)
		{
			SaviorEffectType type = possibleTypes[i];
			
			if(type == SaviorEffectType.Blockade)
			{
				rankings[i] = 1;
			}
			else
			{
				rankings[i] = 0;
			}
		}
		
		return 0;
	}
	
	float AiFunc_SlightlyFavorThin(float[] rankings)
	{
		for(int i = 0; i < rankings.Length; i++)
		{
			SaviorEffectType type = possibleTypes[i];
			
			if(type == SaviorEffectType.Thinning)
			{
				rankings[i] = 1;
			}
			else
			{
				rankings[i] = 0;
			}
		}
		
		return 0;
	}
	
	float AiFunc_FavorEnemyForInvasion(float[] rankings)
	{
		int count = numSkirmishClusters;
	
		if(count == 0)
		{
			return Single.MinValue;
		}
	
		for(int i = 0; i < rankings.Length; i++)
		{
			SaviorEffectType type = possibleTypes[i];
			
			switch(type)
			{
				case SaviorEffectType.Blockade:
				case SaviorEffectType.Debuff:
				case SaviorEffectType.Damage:
					rankings[i] = 1;
					break;
				default:
					rankings[i] = 0;
					break;
			}
		}
		
		return 0;
	}
	
	float AiFunc_NoEnemiesOnRail(float[] rankings)
	{
		bool noEnemies = numPlayerClumpsOnRail == 0;
		
		if(noEnemies)
		{
			return Single.MinValue;
		}
		
		return 0;
	}
}
