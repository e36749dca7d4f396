using UnityEngine;

// Something the AI does (spawn a unit, a tower, a savior): its chain of decisions is made, then acted on.
public abstract class AiActionBase<T>
{
	protected AiBrain brain;
	
	AiDecisionBase<T> decision;
	
	public AiActionBase(AiDecisionBase<T> decision)
	{
		this.decision = decision;
	}
	
	public void Initialize(AiBrain controllingBrain)
	{
		brain = controllingBrain;
		
		decision.Initialize(controllingBrain, ActOnDecision);
	}
	
	public void Act()
	{
		decision.Decide(default(T));
	}
	
	protected abstract void ActOnDecision(T decision);
}
