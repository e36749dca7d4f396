/*
 * Ranks each rail for a savior drop by how far the enemy team has advanced along it. It then draws
 * one rail through UtilsMath.RandomFrequencyTable and writes that rail's id into the decision, or
 * -1 to skip the savior. Rail references are fetched in StartDeciding, while the ranking arrays
 * are sized once in Initialize.
 */
using UnityEngine;
using System;

public class AiSpawnSaviorRailDecision : AiDecisionBase<SpawnSaviorDecision>
{
	protected EntityRail[] rails;
	protected int numRails;
	protected TeamData enemyTeamData;
	
	public AiSpawnSaviorRailDecision()
	{
	}
	
	public override void Initialize(AiBrain controllingBrain, Action<SpawnSaviorDecision> decisionReturnCallback)
	{
		base.Initialize(controllingBrain, decisionReturnCallback);

		int playerEnemyTeamId = SingletonMonobehavior<BattleManager>.Instance.GetPlayerEnemyTeamId(brain.playerId);
		
		enemyTeamData = SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(playerEnemyTeamId);

		numRails = SingletonMonobehavior<RailManager>.Instance.GetNumberOfRails();
		rails = new EntityRail[numRails];
		
		// One ranking slot per rail id, so index i matches the rail fetched by GetRailFromId(i).
		decisionRankings = new float[numRails];
		tempDecisionRankings = new float[numRails];

		AssignHeuristics();
	}
	
	protected override void StartDeciding ()
	{
		base.StartDeciding ();

		InitRails();
	}
	
	private void InitRails()
	{
		for(int i = 0; i < numRails; i++)
		{
			rails[i] = SingletonMonobehavior<RailManager>.Instance.GetRailFromId(i);
		}
	}
	
	protected virtual void AssignHeuristics()
	{
		AddHeuristic(Personality.closestArmyOnRail, GetClosestArmyOnRailValues, true);
	}

	
	protected override void ModifyByDifficulty(float[] rankings)
	{
	}
	
	protected override void GetFinalDecisionFromRankings(ref SpawnSaviorDecision decision)
	{
		int randomRail = UtilsMath.RandomFrequencyTable(decisionRankings);
	
		if(randomRail != -1)
		{
			EntityRail chosenRail = rails[randomRail];
			
			decision.railId = chosenRail.RailId;
		}
		else
		{
			// -1 indicates we should decide not to spawn a savior.
			decision.railId = -1;
		}
	}

	/// <summary>
	/// Example: enemy progress of 0.2 and 0.7 on two usable rails, plus a third that is null or
	/// refuses the spawn, gives rankings [0.2, 0.7, 0] and returns 0.7. With no usable rail it
	/// returns Single.MinValue.
	/// </summary>
	private float GetClosestArmyOnRailValues(float[] rankings)
	{
		float maxRankingValue = Single.MinValue;
		
		for(
			int i = 0;
			i < numRails;
			i++
		)
		{
			EntityRail rail = rails[i];
			
		
			if (rail != null)
			if(rail.CanSpawnOnRail(brain.playerId, 1))
			{
				TeamRailData data = rail.GetTeamRailData(enemyTeamData.teamId);
					
				rankings[i] = data.progressOnRail;
			
				maxRankingValue = Mathf.Max(rankings[i], maxRankingValue);
			
				continue;
			}
			
			rankings[i] = 0;
			
		}
		
		return maxRankingValue;
	}
}
