/*
 * Chooses which tower type to build by ranking each of the player's spawnable towers on its spawn
 * cost, under the personality's bigSpender value. It is built with an AiSpawnTowerLocationDecision
 * passed to its base.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AiSpawnTowerTypeDecision : AiDecisionBase<SpawnTowerDecision>
{
	List<SpawnTowerData> spawnableTowers = new List<SpawnTowerData>();
	TowerFoundationMap map;
	
	public AiSpawnTowerTypeDecision()
		: base(new AiSpawnTowerLocationDecision())
	{
	}
	
	public override void Initialize(AiBrain controllingBrain, Action<SpawnTowerDecision> decisionReturnCallback)
	{
		base.Initialize(controllingBrain, decisionReturnCallback);
		AssignHeuristics();
	}

	protected override void ModifyByDifficulty(float[] rankings)
	{
		
	}
	
	protected override void GetFinalDecisionFromRankings(ref SpawnTowerDecision decision)
	{
		int randomTowerType = UtilsMath.RandomFrequencyTable(decisionRankings);
		
		if(randomTowerType != -1)
		{
			// The ranking arrays were sized to spawnableTowers.Count, so the drawn index maps
			// straight into that list. On -1, towerType keeps its prior value.
			SpawnTowerData towerData = spawnableTowers[randomTowerType];
			
			decision.towerType = towerData.type;
		}
	}
	


	private void AssignHeuristics()
	{
		// Called from Initialize after base.Initialize, because it reads brain.playerId to fetch
		// that player's spawnable towers.
		map = SingletonMonobehavior<BattleManager>.Instance.GetTowerMap();
		spawnableTowers = map.GetSpawningData(brain.playerId);
		decisionRankings = new float[spawnableTowers.Count];
		tempDecisionRankings = new float[spawnableTowers.Count];
		
	
		AddHeuristic(brain.personality.bigSpender, Ranking_Biggest, true);
	}
	
	/// <summary>
	/// Example: spawn costs of 100 and 250 give rankings [100, 250] and return 250. An empty list
	/// returns Single.MinValue.
	/// </summary>
	float Ranking_Biggest(float[] rankings)
	{
		float maxRankingValue = Single.MinValue;
		
		for(
			int i = 0;
			i < spawnableTowers.Count;
			i++
		)
		{
			rankings[i] = spawnableTowers[i].spawnCost;
		
			maxRankingValue = Mathf.Max(rankings[i], maxRankingValue);
		}
		
		return maxRankingValue;
	}
}
