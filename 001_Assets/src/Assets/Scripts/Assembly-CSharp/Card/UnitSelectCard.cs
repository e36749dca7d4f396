/*
 * Fills a unit-select card from UnitCardData and routes its two buttons. Selecting reports the
 * unit type to the UnitSelectScreen and pops the current state, while the details button enters
 * the unit upgrade state with the card's data. AssignCardData registers both click handlers, so
 * the buttons do nothing until it has run.
 */
using UnityEngine;

public class UnitSelectCard : MonoBehaviour
{
	public UILabel title;

	public UITexture portrait;

	public UISprite lockSprite;

	public UISprite cardBack;

	public UISprite borderSprite;

	public UIButton launchUpgradeButton;

	public UILabel strength;

	public UILabel weakness;

	public GameObject strengthWeakness;

	public UIButton fakebutton;

	public UISprite strengthSprite;

	public UISprite strengthBacking;

	public UISprite weaknessSprite;

	public UISprite weaknessBacking;

	public UIButton selectButton;

	private UnitSelectScreen parentScreen;

	private EntityType type;

	private UnitCardData cardData;

	public UnitCardData CardData
	{
		get
		{
			return cardData;
		}
	}

	public void AssignCardData(UnitCardData data, UnitSelectScreen screen)
	{
		cardData = data;
		type = cardData.baseEntityType;
		title.text = Localization.Get(cardData.baseEntityType.ToString());
		// The portrait is loaded by name from the Resources folder under
		// MenusAtlas_LOD0/Portraits; a missing asset gives a null texture.
		portrait.mainTexture = (Texture)Resources.Load("MenusAtlas_LOD0/Portraits/" + cardData.portraitTexture);
		AssignDamageTypeStrengthWeakness();
		if (selectButton != null)
		{
			EventDelegate.Add(selectButton.onClick, OnCardClick);
		}
		if (launchUpgradeButton != null)
		{
			EventDelegate.Add(launchUpgradeButton.onClick, OnDetailsScreen);
		}
		parentScreen = screen;
	}

	private void OnDetailsScreen()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState("UnitUpgradeState", cardData);
	}

	public void SetLocked()
	{
		// Grays out every part of the card and hides the select button; the upgrade button is left
		// visible, with only its component disabled.
		selectButton.gameObject.SetActive(false);
		lockSprite.gameObject.SetActive(true);
		if (portrait != null)
		{
			portrait.color = Color.black;
		}
		if (launchUpgradeButton != null)
		{
			launchUpgradeButton.enabled = false;
		}
		cardBack.color = Color.gray;
		borderSprite.gameObject.SetActive(true);
		strength.color = Color.gray;
		weakness.color = Color.gray;
		strengthSprite.color = Color.gray;
		weaknessSprite.color = Color.gray;
		strengthBacking.color = Color.gray;
		weaknessBacking.color = Color.gray;
		title.color = Color.gray;
	}

	private void AssignDamageTypeStrengthWeakness()
	{
		string damageWeakness = SingletonMonobehavior<PersistentDataManager>.Instance.GetEntityEntry(cardData.baseEntityType, "ShowStrengthWeakness");
		// Strength and weakness text is filled only when the entity's ShowStrengthWeakness entry
		// is exactly the string "True"; the icons below are set for every unit.
		if (damageWeakness == "True")
		{
			strength.text = SingletonMonobehavior<PersistentDataManager>.Instance.GetUnitStrengthString(cardData.damageType);
			weakness.text = SingletonMonobehavior<PersistentDataManager>.Instance.GetUnitWeaknessString(cardData.damageType);
		}
		strengthSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeIconStrength(cardData.damageType);
		weaknessSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeIconWeakness(cardData.damageType);
	}

	private void OnCardClick()
	{
		if (parentScreen != null)
		{
			parentScreen.SetSelectedUnit(type);
		}
		SingletonMonobehavior<StateMachineManager>.Instance.Pop();
	}
}
