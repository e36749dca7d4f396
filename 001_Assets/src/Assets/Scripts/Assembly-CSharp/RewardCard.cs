/*
 * Shows one day's login reward and moves it through locked, ready, highlighted, revealed and
 * claimed looks. Awake hooks the button and copies the consecutive-day count, which SetUnlockTimer
 * compares with the card's unlock day, and the card's own UISprite takes the state colors.
 * numberGiven and currencyType set what ShowReward displays.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

internal class RewardCard : MonoBehaviour
{
	private int daysLoggedIn;

	public UILabel amount;

	public UISprite lockedSprite;

	public UISprite rewardIcon;

	public UILabel unlockTimer;

	public UILabel checkmark;

	public UISprite currencyTypeIcon;

	public UIButton button;

	public GameObject highLightFX;

	public GameObject rewardFX;

	public GameObject unlockFX;

	public Color highLightColor;

	public Color lockedColor;

	public Color claimedColor;

	public GameObject countdown;

	private UISprite thisSprite;

	private int quantity;

	private string entityId;

	public int numberGiven
	{
		get
		{
			return quantity;
		}
		set
		{
			quantity = value;
		}
	}

	public string currencyType
	{
		get
		{
			return entityId;
		}
		set
		{
			entityId = value;
		}
	}

	public virtual void Awake()
	{
		if (button != null)
		{
			EventDelegate.Add(button.onClick, OnCardClick);
		}
		// The count is read once here, so a later change to ConsecutiveDayData.daysLoggedIn does
		// not update this card's countdown.
		daysLoggedIn = ConsecutiveDayData.daysLoggedIn;
		thisSprite = base.gameObject.GetComponent<UISprite>();
	}

	private void OnCardClick()
	{
		UITweener[] array;
		// Resets the button's color state and disables it, then plays the tweens on the lock
		// sprite's own object; children of that object are not included.
		button.state = UIButtonColor.State.Normal;
		button.enabled = false;
		if (lockedSprite != null)
		{
			array = lockedSprite.gameObject.GetComponents<UITweener>();
			if (array != null)
			{
				int i = 0;
				int length = array.Length;
				while (i < length)
				{
					UITweener uITweener = array[i];
					uITweener.enabled = true;
					uITweener.PlayForward();
					i++;
				}
			}
		}
	}

	public void SetLocked(int unlockedDay)
	{
		if (thisSprite != null)
		{
			thisSprite.color = lockedColor;
		}
		if (countdown != null)
		{
			countdown.SetActive(true);
			SetUnlockTimer(unlockedDay);
		}
	}

	public void SetReadyToClaim()
	{
		if (thisSprite != null)
		{
			thisSprite.color = highLightColor;
		}
	}

	public void SetUnlockTimer(int unlockedDay)
	{
		if (unlockTimer != null)
		{
			// Days remaining: unlock day 5 with 2 days logged in gives 3, shown with the DAYS_IN
			// text. One or fewer, including zero or negative, shows the TOMORROW text.
			int num = unlockedDay - daysLoggedIn;
			if (num <= 1)
			{
				unlockTimer.text = Localization.Get("TOMORROW_UC");
			}
			else
			{
				unlockTimer.text = num + " " + Localization.Get("DAYS_IN");
			}
		}
	}

	public void HighLightCard(bool isOn = true)
	{
		if (highLightFX != null)
		{
			highLightFX.SetActive(isOn);
		}
		// Switching off only hides the highlight effect; the color and countdown text stay as they
		// were.
		if (isOn)
		{
			if (thisSprite != null)
			{
				thisSprite.color = highLightColor;
			}
			if (countdown != null && unlockTimer != null)
			{
				countdown.SetActive(true);
				unlockTimer.text = Localization.Get("CLAIM_UC") + "!";
			}
		}
	}

	public void ShowClaimed()
	{
		ShowGrayedOut();
		if (checkmark != null)
		{
			checkmark.enabled = true;
		}
		if (thisSprite != null)
		{
			thisSprite.color = claimedColor;
		}
		if (rewardIcon != null)
		{
			rewardIcon.color = claimedColor;
		}
	}

	private void ShowGrayedOut()
	{
		if (lockedSprite != null)
		{
			lockedSprite.enabled = false;
		}
		if (rewardIcon != null)
		{
			rewardIcon.enabled = true;
		}
	}

	public void ShowReward()
	{
		ShowGrayedOut();
		HighLightCard(false);
		if (countdown != null)
		{
			countdown.SetActive(false);
		}
		if (unlockFX != null)
		{
			unlockFX.SetActive(true);
		}
		if (rewardFX != null)
		{
			rewardFX.SetActive(true);
		}
		// Nothing past this point runs without an amount label, including the sound; the amount
		// itself shows only when positive.
		if (!(amount == null))
		{
			MasterAudio.PlaySoundAndForget("ShowEventRewards");
			if (numberGiven > 0)
			{
				amount.enabled = true;
				amount.text = "" + numberGiven;
			}
			if (!(currencyTypeIcon == null) && entityId != null)
			{
				currencyTypeIcon.enabled = true;
				// Currency names match ignoring case; any other id keeps the icon's current
				// sprite.
				if (Utils.EqualIgnoreCase(entityId, "Coins"))
				{
					currencyTypeIcon.spriteName = "ProfileWindow_CoinIcon";
				}
				else if (Utils.EqualIgnoreCase(entityId, "Gems"))
				{
					currencyTypeIcon.spriteName = "ProfileWindow_GemIcon";
				}
				// TweenLabelValue is started with the position tween's duration and numberGiven;
				// both tweens run only when a currency icon and id are present.
				TweenPosition component = amount.gameObject.GetComponent<TweenPosition>();
				if (component != null)
				{
					component.enabled = true;
					component.PlayForward();
					TweenLabelValue.Begin(amount.gameObject, component.duration, numberGiven);
				}
			}
		}
	}
}
