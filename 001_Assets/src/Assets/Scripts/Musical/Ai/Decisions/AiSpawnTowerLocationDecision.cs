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
	}
	
	protected override void ModifyByDifficulty(float[] rankings)
	{
	}
	
	protected override void GetFinalDecisionFromRankings(ref SpawnTowerDecision decision)
	{
		int randomFoundationId = UtilsMath.RandomFrequencyTable(decisionRankings);
		
		if(randomFoundationId != -1)
		{
			decision.foundationId = randomFoundationId;
		}
	}
}
