/*
 * Wakes or sleeps one player's AI brain by setting isSleeping to the opposite of enable, then
 * moves straight on.
 */
using UnityEngine;

public class TutorialStateEnableAiBrain : TutorialState
{
	public int playerId;
	public bool enable;

	override public void OnEnterState()
	{
		base.OnEnterState();

		if(SingletonMonobehavior<BattleManager>.Exists)
		{
			AiBrain brain = SingletonMonobehavior<BattleManager>.Instance.GetPlayerBrain(playerId);
			if(brain)
			{
				brain.isSleeping = !enable;
			}
		}

		MoveToNextState();
	}
}
