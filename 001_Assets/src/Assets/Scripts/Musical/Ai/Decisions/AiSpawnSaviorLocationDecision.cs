/*
 * Decision stage for savior placement whose difficulty and final-decision overrides are empty, so
 * it ranks nothing and leaves the decision as it arrived.
 */
using UnityEngine;
using System;

public class AiSpawnSaviorLocationDecision : AiDecisionBase<SpawnSaviorDecision>
{
	public AiSpawnSaviorLocationDecision()
	{
	}
	
	public override void Initialize(AiBrain controllingBrain, Action<SpawnSaviorDecision> decisionReturnCallback)
	{
		base.Initialize(controllingBrain, decisionReturnCallback);
	}
	
	protected override void ModifyByDifficulty(float[] rankings)
	{
	}
	
	protected override void GetFinalDecisionFromRankings(ref SpawnSaviorDecision decision)
	{
	}
}
