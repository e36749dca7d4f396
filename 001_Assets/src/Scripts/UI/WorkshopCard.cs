using UnityEngine;

public class WorkshopCard : SelectCard<UnitCardData>
{
	public UILabel workshopLabel;
	public UITexture unitTexture;
	public UILabel leveLabel;
	public TimedUpgradeWidget upgradeWidget;

	public override void AssignData(int newCardIndex, UnitCardData newCardData)
	{	base.AssignData(newCardIndex, newCardData);
		workshopLabel.text = Localization.Get(cardData.baseEntityType.ToString());
		leveLabel.text = newCardData.Level.ToString();

		unitTexture.mainTexture = (Texture)Resources.Load(Const.TEXTUREFILELOCATION_UNITS + cardData.portraitTexture, typeof(Texture));

		// Set timed upgrades
		if (upgradeWidget != null)
		{	TimedUpgradeItem upgradeItem = DataProvider.Instance.UpgradeData.GetUpgradeItem(cardData.baseEntityType, newCardData.Level);

			// Display any timed upgrades currently in process
			if (upgradeItem != null && upgradeItem.UpgradeState != TimedUpgradeItem.State.None)
			{	upgradeWidget.SetMode(TimedUpgradeWidget.Mode.DisplayOnly);
				upgradeWidget.SetTimedItem(upgradeItem);
			}
			else
			{	// Show the normal upgrade ready badge
				upgradeItem = DataProvider.Instance.UpgradeData.GetUpgradeUnitAbility(cardData.baseEntityType);
				if (upgradeItem != null)
				{	if (upgradeItem.UpgradeState != TimedUpgradeItem.State.None)
					{	upgradeWidget.SetMode(TimedUpgradeWidget.Mode.DisplayOnly);
						upgradeWidget.SetTimedItem(upgradeItem);
					}
				}
			}
		}
	}
	
	public override void SetLock(bool isCardLocked, bool instant)
	{	base.SetLock(isCardLocked, instant);

		// If the card is locked...
		if (isLocked)
		{	// Unity complains about assigning a disabled texture to a TextureResizer component
			if (unitTexture.mainTexture != null)
			{	selectButton.enabled = false;
				unitTexture.color = Color.black;
			}
		}
	}

	public override void OnCardSelected()
	{	// Enter unit upgrade state machine
		StateMachineManager.Instance.EnterState(Const.S_UnitUpgradeScreen, cardData);
	}
}
