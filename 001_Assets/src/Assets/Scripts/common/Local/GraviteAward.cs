/*
 * AwardGravite must run before StartGraviteRewardFX, because the tween counts up to the amount
 * that AwardGravite stored. The amount goes through AddPendingGems. Callbacks registered with
 * SetOnCompleteAction run when the count tween finishes.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

// The gravite won with a level: granted when the win screen opens, then counted up on its label.
public class GraviteAward : MonoBehaviour
{
	public UILabel amountLabel;
	public GameObject rewardFX;
	public float countDuration = 1f;

	int graviteAwarded;
	Action onCompleteAction;

	public void AwardGravite()
	{
		graviteAwarded = SingletonMonobehavior<BattleManager>.Instance.GetRandomGravitePayout();
		SingletonMonobehavior<PlayerData>.Instance.AddPendingGems((uint)graviteAwarded, "Level reward");
	}

	public void SetOnCompleteAction(Action completeAction)
	{
		// Because += accumulates, each call adds another callback, and a callback registered twice
		// runs twice.
		onCompleteAction += completeAction;
	}

	public void StartGraviteRewardFX()
	{
		if (rewardFX != null)
		{
			rewardFX.SetActive(true);
		}
		MasterAudio.PlaySoundAndForget("ShowEventRewards");

		amountLabel.text = "0";
		TweenLabelValue tween = TweenLabelValue.Begin(amountLabel.gameObject, countDuration, graviteAwarded);
		tween.SetOnFinished(SignalCompletion);
	}

	void SignalCompletion()
	{
		if (onCompleteAction != null)
		{
			onCompleteAction();
		}
	}
}
