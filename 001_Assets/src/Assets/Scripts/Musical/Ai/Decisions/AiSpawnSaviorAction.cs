using UnityEngine;

public class AiSpawnSaviorAction : AiActionBase<SpawnSaviorDecision>
{
	public AiSpawnSaviorAction()
		: base(new AiSpawnSaviorTypeDecision())
	{
	
	}
	
	protected override void ActOnDecision(SpawnSaviorDecision decision)
	{
		if(
			decision.effectType == SaviorEffectType.None
			|| decision.type == SaviorType.None
		)
		{
			return;
		}

		if(decision.railId < 0)
		{
			return;
		}
	}
}
