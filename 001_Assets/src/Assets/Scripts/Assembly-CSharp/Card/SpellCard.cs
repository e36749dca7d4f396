/*
 * Fills a spell-select card from SpellCardData and reports the chosen savior back to its
 * SpellSelectScreen. AssignCardData must run before a click, because it stores the savior type and
 * the screen that OnCardClick uses. A click hands that type to the screen and then pops the
 * current state machine state.
 */
using UnityEngine;

public class SpellCard : MonoBehaviour
{
	public UILabel title;

	public UISprite background;

	public UISprite savior;

	public UISprite lockSprite;

	public UISprite cardBack;

	public UISprite borderSprite;

	public UILabel description;

	public UIButton selectButton;

	public UIButton fakeButton;

	public GameObject itemUses;

	public UILabel saviorUses;

	private SpellSelectScreen parentScreen;

	private SaviorType type;

	private int cost;

	public int Cost
	{
		get
		{
			return cost;
		}
	}

	public void Awake()
	{
		if (selectButton != null)
		{
			EventDelegate.Add(selectButton.onClick, OnCardClick);
		}
	}

	public void AssignCardData(SpellCardData cardData, SpellSelectScreen screen)
	{
		type = cardData.saviorType;
		// Title and description are localization keys built from the enum name, with the
		// description adding a "_DESC" suffix.
		title.text = Localization.Get(cardData.saviorType.ToString());
		savior.spriteName = cardData.saviorSpriteName;
		description.text = Localization.Get(cardData.saviorType.ToString() + "_DESC");
		cost = cardData.deploymentCost;
		// The uses badge is switched on only when PlayerData exists and the player holds at least
		// one of this savior; it is left as it was otherwise.
		if (itemUses != null && SingletonMonobehavior<PlayerData>.Exists)
		{
			int saviorCount = SingletonMonobehavior<PlayerData>.Instance.GetSaviorCount(type);
			if (saviorCount > 0)
			{
				itemUses.SetActive(true);
				if (saviorUses != null)
				{
					saviorUses.text = "" + saviorCount;
				}
			}
		}
		parentScreen = screen;
	}

	public void SetLocked()
	{
		selectButton.gameObject.SetActive(false);
		lockSprite.gameObject.SetActive(true);
		background.color = Color.gray;
		savior.color = Color.black;
		cardBack.color = Color.gray;
		title.color = Color.gray;
		description.color = Color.gray;
		borderSprite.gameObject.SetActive(true);
	}

	private void OnCardClick()
	{
		if (parentScreen != null)
		{
			parentScreen.SetSelectedSavior(type);
		}
		SingletonMonobehavior<StateMachineManager>.Instance.Pop();
	}
}
