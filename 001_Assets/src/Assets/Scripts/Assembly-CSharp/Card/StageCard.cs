/*
 * Shows one stage on the stage-select screen, with its name, best time, earned stars and lock
 * state, and handles selecting it. AssignData fills the labels and, for an unlocked stage, selects
 * the card at once, so when several unlocked cards are assigned in turn the last one stays
 * selected. Selecting clears the highlight on every StageCard under the same parent, highlights
 * this one and passes its data to the screen's onCardSelected callback.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class StageCardData : SelectCardData
{
	public bool isLocked;

	public string levelName;

	public int levelId;

	public int levelNumber;

	public int challengeLevelsUnlockedAt;

	public int firstChallengeLevel;

	public int numStarsUnlocked;

	public bool newlyUnlocked;

	public float bestTime;

	public StageInformationContainer stageData;

	public StageSelectScreen screenParent;
}
public class StageCard : SelectCard<StageCardData>
{
	private const int STAGE_NAME_CHAR_LIMIT = 5;

	public UILabel stageLabel;

	public UILabel completionTime;

	public GameObject[] unlockStars;

	public UIButton button;

	public UISprite selectedBackground;

	public ParticleSystem fxUnlock;

	private bool isBossStage;

	public override void AssignData(int newCardIndex, StageCardData newCardData)
	{
		base.AssignData(newCardIndex, newCardData);
		// "Arena" and "Event" stages, matched ignoring case, show only their localized name; any
		// other stage shows the localized STAGE word followed by its display name.
		if (Utils.EqualIgnoreCase(cardData.stageData.displayName, "Arena"))
		{
			stageLabel.text = Localization.Get("Arena");
		}
		else if (Utils.EqualIgnoreCase(cardData.stageData.displayName, "Event"))
		{
			stageLabel.text = Localization.Get("Event");
		}
		else
		{
			stageLabel.text = Localization.Get("STAGE") + " " + cardData.stageData.displayName;
		}
		// A best time of zero or less counts as never completed and leaves the label untouched.
		if (cardData.bestTime > 0f)
		{
			completionTime.text = Localization.Get("BEST_TIME") + ": " + TimeFormatter.FormattedTime(cardData.bestTime);
		}
		UnlockStars();
		if (!newCardData.isLocked)
		{
			OnCardSelected();
		}
	}

	protected void UnlockStars()
	{
		int i = 0;
		for (int num = unlockStars.Length; i < num; i++)
		{
			GameObject gameObject = unlockStars[i];
			if (!(gameObject == null))
			{
				// Star i shows when i is below numStarsUnlocked, so 2 unlocked stars turns on
				// elements 0 and 1 and hides the rest.
				bool active = i < cardData.numStarsUnlocked;
				gameObject.SetActive(active);
			}
		}
	}

	public override void OnCardSelected()
	{
		base.OnCardSelected();
		if (lockElements.activeSelf)
		{
			// While locked, a stage whose order is at least firstChallengeLevel - 1 (from 9 when
			// the first is 10) and whose gate level is positive shows a 3-second hint and stops
			// here.
			if (cardData.stageData.stageOrder >= cardData.firstChallengeLevel - 1)
			{
				if (cardData.challengeLevelsUnlockedAt > 0)
				{
					UIMessage.Show(new UIMessage.Context("Complete Event Level " + cardData.challengeLevelsUnlockedAt, lockElements.gameObject.GetComponentInChildren<UIWidget>(), 3f));
					return;
				}
			}
		}
		if (!lockElements.activeSelf)
		{
			if (selectedBackground != null)
			{
				StageCard[] componentsInChildren = base.transform.parent.gameObject.GetComponentsInChildren<StageCard>();
				int i = 0;
				for (int num = componentsInChildren.Length; i < num; i++)
				{
					componentsInChildren[i].selectedBackground.gameObject.SetActive(false);
				}
				selectedBackground.gameObject.SetActive(true);
				cardData.screenParent.onCardSelected(cardData);
			}
		}
	}

	public override void SetLock(bool isCardLocked, bool instant)
	{
		if (instant)
		{
			SetLockInstant(isCardLocked);
		}
		else
		{
			SetLockAnim(isCardLocked);
		}
	}

	public void PlayUnlockSound()
	{
		MasterAudio.PlaySoundAndForget("ComeOnStar");
	}

	private void SetLockAnim(bool isCardLocked)
	{
		if (button != null)
		{
			button.isEnabled = true;
		}
		SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.RemoveNewlyUnlockedStageStatus(cardData.levelId, cardData.stageData.stageId);
		// Passing true includes inactive children, so tweens on hidden lock elements are also
		// reset and played from their start.
		UITweener[] componentsInChildren = lockElements.transform.GetComponentsInChildren<UITweener>(true);
		int i = 0;
		int length = componentsInChildren.Length;
		while (i < length)
		{
			UITweener uITweener = componentsInChildren[i];
			uITweener.enabled = true;
			uITweener.ResetToBeginning();
			uITweener.PlayForward();
			i++;
		}
	}

	public void UnlockStage()
	{
		if (fxUnlock != null)
		{
			fxUnlock.gameObject.SetActive(true);
			fxUnlock.Play();
		}
		base.SetLock(false, true);
	}

	private void SetLockInstant(bool isCardLocked)
	{
		base.SetLock(isCardLocked, true);
	}
}
