/*
 * Ranks rails for a unit spawn with two heuristics, enemy progress on each rail and a flat 1 for
 * every rail the player may spawn on. It then draws one rail through
 * UtilsMath.RandomFrequencyTable. When that draw fails, a rail is still picked at random.
 */
using UnityEngine;
using System;

public class AiSpawnUnitRailDecision : AiDecisionBase<SpawnUnitDecision>
{
	protected EntityRail[] rails;
	protected int numRails;
	protected TeamData enemyTeamData;
	
	public AiSpawnUnitRailDecision()
	{
	}
	
	public override void Initialize(AiBrain controllingBrain, Action<SpawnUnitDecision> decisionReturnCallback)
	{
		base.Initialize(controllingBrain, decisionReturnCallback);

		int playerEnemyTeamId = SingletonMonobehavior<BattleManager>.Instance.GetPlayerEnemyTeamId(brain.playerId);
		
		enemyTeamData = SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(playerEnemyTeamId);

		numRails = SingletonMonobehavior<RailManager>.Instance.GetNumberOfRails();
		rails = new EntityRail[numRails];
		
		decisionRankings = new float[numRails];
		tempDecisionRankings = new float[numRails];

		AssignHeuristics();
	}
	
	protected override void StartDeciding ()
	{
		base.StartDeciding ();

		// Rail references are refreshed at the start of every decision, after the base setup.
		InitRails();
	}
	private void InitRails()
	{
		for(int i = 0; i < numRails; i++)
		{
			rails[i] = SingletonMonobehavior<RailManager>.Instance.GetRailFromId(i);
		}
	}
	
	protected override void ModifyByDifficulty(float[] rankings)
	{
	}
	
	protected override void GetFinalDecisionFromRankings(ref SpawnUnitDecision decision)
	{
		int randomRail = UtilsMath.RandomFrequencyTable(decisionRankings);
	
		if(randomRail != -1)
		{
			EntityRail chosenRail = rails[randomRail];
			
			decision.railId = chosenRail.RailId;
			return;
		}
		
		// Indicates error, we're actually spawning a unit right now, so we need a railId.
		if(decisionRankings.Length > 0)
		{
			// Unity's integer Random.Range excludes the upper bound, so with three rails this
			// yields 0, 1 or 2.
			int whatever = UnityEngine.Random.Range(0, decisionRankings.Length);
			
			EntityRail chosenRail = rails[whatever];
			
			decision.railId = chosenRail.RailId;
		}
		else
		{
			// Only reached when there are no rails; AiSpawnUnitAction drops a decision whose rail
			// id is -1.
			decision.railId = -1;
		}
	}
	
	protected virtual void AssignHeuristics()
	{
		AddHeuristic(Personality.closestArmyOnRail, GetClosestArmyOnRailValues, true);
		AddHeuristic(1, GetNoNeutralOnRailValues, true);
	}

	/// <summary>
	/// Example: three rails where only rails 0 and 2 allow spawning give [1, 0, 1] and return 1. A
	/// null or refusing rail scores 0, and if none qualify the result stays Single.MinValue.
	/// </summary>
	private float GetNoNeutralOnRailValues(float[] rankings)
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
				rankings[i] = 1;
			
				maxRankingValue = Mathf.Max(1, maxRankingValue);
			
				continue;
			}
			
			rankings[i] = 0;
			
		}
		
		return maxRankingValue;
	}
	
	/// <summary>
	/// Same filter as above, but usable rails score the enemy team's progressOnRail, and the
	/// largest of those is returned.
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
