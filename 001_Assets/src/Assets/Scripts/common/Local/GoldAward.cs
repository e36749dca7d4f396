using DarkTonic.MasterAudio;
using UnityEngine;

// The gold won with a level: granted when the win screen opens, then counted up on its label.
public class GoldAward : MonoBehaviour
{
	public UILabel amountLabel;
	public GameObject rewardFX;
	public float countDuration = 1f;

	int goldAwarded;

	public void AwardGold()
	{
		goldAwarded = SingletonMonobehavior<BattleManager>.Instance.goldPayout;
		SingletonMonobehavior<PlayerData>.Instance.Gold.Increment((uint)goldAwarded, "Level reward");
	}

	public void StartGoldAwardFX()
	{
		if (rewardFX != null)
		{
			rewardFX.SetActive(true);
		}
		MasterAudio.PlaySoundAndForget("ShowEventRewards");

		amountLabel.text = "0";
		TweenLabelValue.Begin(amountLabel.gameObject, countDuration, goldAwarded);
	}
}
