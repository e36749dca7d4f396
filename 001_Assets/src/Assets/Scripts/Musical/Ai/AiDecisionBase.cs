using UnityEngine;
using System;
using System.Collections.Generic;

// One step of an AI choice (a rail, a unit type, a tower foundation, ...).
// The decision given to the constructor is made first; its result is this decision's decision so far.
// Each heuristic fills tempDecisionRankings with a ranking per option and returns the highest ranking it gave,
// or Single.MinValue when it has nothing to say this time. The weighted rankings add up in decisionRankings,
// the brain's difficulty may change them, then the final decision is taken from them.
public abstract class AiDecisionBase<T>
{
	class Heuristic
	{
		public float weight;
		public Func<float[], float> rankingFunction;
		public bool normalize;
	}
	
	protected AiBrain brain;
	
	protected float[] decisionRankings;
	protected float[] tempDecisionRankings;
	
	AiDecisionBase<T> previousDecision;
	Action<T> decisionReturnCallback;
	List<Heuristic> heuristics = new List<Heuristic>();
	T decisionSoFar;
	
	public AiDecisionBase()
	{
	}
	
	public AiDecisionBase(AiDecisionBase<T> previousDecision)
	{
		this.previousDecision = previousDecision;
	}
	
	// The personality weights of the brain making this decision.
	protected Personality Personality
	{
		get { return brain.personality; }
	}
	
	public virtual void Initialize(AiBrain controllingBrain, Action<T> decisionReturnCallback)
	{
		brain = controllingBrain;
		this.decisionReturnCallback = decisionReturnCallback;
		
		if(previousDecision != null)
		{
			previousDecision.Initialize(controllingBrain, OnPreviousDecisionMade);
		}
	}
	
	public void Decide(T decision)
	{
		decisionSoFar = decision;
		
		if(previousDecision != null)
		{
			previousDecision.Decide(decision);
			return;
		}
		
		MakeDecision();
	}
	
	void OnPreviousDecisionMade(T decision)
	{
		decisionSoFar = decision;
		
		MakeDecision();
	}
	
	void MakeDecision()
	{
		StartDeciding();
		
		RankDecisions();
		
		T decision = decisionSoFar;
		GetFinalDecisionFromRankings(ref decision);
		
		decisionReturnCallback(decision);
	}
	
	protected virtual void StartDeciding()
	{
	}
	
	protected T GetDecisionSoFar()
	{
		return decisionSoFar;
	}
	
	protected void AddHeuristic(float weight, Func<float[], float> rankingFunction, bool normalize)
	{
		heuristics.Add(new Heuristic
		{
			weight = weight,
			rankingFunction = rankingFunction,
			normalize = normalize
		});
	}
	
	void RankDecisions()
	{
		// Nothing to rank until the decision knows its options.
		if(decisionRankings == null || tempDecisionRankings == null)
		{
			return;
		}
		
		Array.Clear(decisionRankings, 0, decisionRankings.Length);
		
		for(int i = 0; i < heuristics.Count; i++)
		{
			Heuristic heuristic = heuristics[i];
			
			Array.Clear(tempDecisionRankings, 0, tempDecisionRankings.Length);
			
			float maxRanking = heuristic.rankingFunction(tempDecisionRankings);
			
			if(maxRanking == Single.MinValue)
			{
				continue;
			}
			
			for(int j = 0; j < decisionRankings.Length; j++)
			{
				float ranking = tempDecisionRankings[j];
				
				// Bring the heuristic to 0..1 so that only the weights tell the heuristics apart.
				if(heuristic.normalize && maxRanking > 0)
				{
					ranking /= maxRanking;
				}
				
				decisionRankings[j] += heuristic.weight * ranking;
			}
		}
		
		ModifyByDifficulty(decisionRankings);
	}
	
	protected abstract void ModifyByDifficulty(float[] rankings);
	
	protected abstract void GetFinalDecisionFromRankings(ref T decision);
}
