/*
 * Picks the foundation for a new tower. Every foundation scores 1 if the brain's player can build
 * on it and 0 otherwise, and one index is drawn from those scores.
 */
using UnityEngine;
using System;

public class AiSpawnTowerLocationDecision : AiDecisionBase<SpawnTowerDecision>
{
	TowerFoundationMap map;
	
	public AiSpawnTowerLocationDecision()
	{
	}
	
	public override void Initialize(AiBrain controllingBrain, Action<SpawnTowerDecision> decisionReturnCallback)
	{
		base.Initialize(controllingBrain, decisionReturnCallback);
		
		map = SingletonMonobehavior<BattleManager>.Instance.GetTowerMap();
	
		decisionRankings = new float[map.NumberOfFoundations];
		tempDecisionRankings = new float[map.NumberOfFoundations];
		
		// Rankings are sized to the foundation count, so each index is a foundation id. Example:
		// four foundations with the first and third buildable give [1, 0, 1, 0].
		AddHeuristic(1, GetBuildableFoundationValues, true);
	}
	
	// The foundations the brain's player holds with no tower on them.
	private float GetBuildableFoundationValues(float[] rankings)
	{
		for(int i = 0; i < rankings.Length; i++)
		{
			TowerFoundation foundation = map.GetFoundation(i);
			
			rankings[i] = foundation != null && foundation.CanSpawnTower(brain.playerId) ? 1 : 0;
		}
		
		return 1;
	}
	
	protected override void ModifyByDifficulty(float[] rankings)
	{
	}
	
	protected override void GetFinalDecisionFromRankings(ref SpawnTowerDecision decision)
	{
		int randomFoundationId = UtilsMath.RandomFrequencyTable(decisionRankings);
		
		// Stored as is, so a -1 draw reaches AiSpawnTowerAction, which then skips the spawn.
		decision.foundationId = randomFoundationId;
	}
}
