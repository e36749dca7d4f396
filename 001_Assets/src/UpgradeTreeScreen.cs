/*
 * Shows one unit's level and ability upgrades, its strengths and weaknesses, and the player's gold
 * and gems. OnCreate takes a UnitCardData and fills the level panel (UpdateLevelInfo) and the
 * ability panel (UpdateAbilityGraphics). Each panel hands its next upgrade to a TimedUpgradeWidget
 * and registers start and completion callbacks. Completions arrive either through those callbacks
 * or as results passed back through OnStateResult. Either way the screen plays the portrait flash
 * and particles, tweens the currency labels and, after a delay, rebuilds the panel so it shows the
 * following upgrade.
 */
using UnityEngine;
using DarkTonic.MasterAudio; 

public class UpgradeTreeScreen : UIScreen {

	public UILabel treeTitle;
	public TimedUpgradeWidget levelUpButton;
	public TimedUpgradeWidget abilityUpButton;
	public UILabel levelLabel;
	public UILabel goldAmount;
	public UILabel graviteAmount;
	public UILabel abilityTitle;
	public UILabel abilityDescription;
	public UILabel strengthLabel;
	public UILabel weaknessLabel;
	public UISprite strengthSprite;
	public UISprite weaknessSprite;
	public UISprite abilityIcon;
	public UITable UpgradeStatsGrid;
	public UITexture UnitTexture;
	public GameObject UnitParticleSystem;
	public GameObject UpgradeItemPrefab;
	public GameObject[] abilityLocks;
	public GameObject abilityUnlockFXPrefab;
	public GameObject UnitStrengthWeakness;
	public UILabel TowerStrengtheWeakness;
	
	/// <summary>
	/// Set once in OnCreate and then edited in place as upgrades finish; most methods here read it
	/// without a null check.
	/// </summary>
	private UnitCardData currentUnitCardData;
	/// <summary>
	/// The code treats "standard" as a unit and any other value as a tower. It decides the
	/// strength/weakness layout and whether the ability icon is shown.
	/// </summary>
	private string infoType;
	
	/// <summary>
	/// The upgrade available at the current level, or null once no further level exists.
	/// </summary>
	private TimedUpgradeItem currentItem;
	private TimedUpgradeUnitAbility currentAbility;
	
	public string upgradeSound = "BrickBuilding_Select";
	
	public override void OnCreate(object contextData)
    {
        base.OnCreate(contextData);
		currentUnitCardData = contextData as UnitCardData;
		// Without card data the rest of setup is skipped, so the panels stay unfilled.
		if(currentUnitCardData == null) {
			Debug.LogError("Missing Unit Card Data - Returning early");
			return;
		}
		infoType = SingletonMonobehavior<PersistentDataManager>.Instance.GetEntityEntry(currentUnitCardData.baseEntityType, "ui_popup_info_type");
		UnitTexture.mainTexture = (Texture)Resources.Load(Globals.PORTRAITS_PATH + currentUnitCardData.portraitTexture);
		DisplayStrengthWeaknessInfo();

		// If a currency object is missing, the label shows the literal text NULL instead of a
		// number.
		goldAmount.text = SingletonMonobehavior<PlayerData>.Instance.Gold != null ? SingletonMonobehavior<PlayerData>.Instance.Gold.amount.ToString("D") : "NULL";
		graviteAmount.text = SingletonMonobehavior<PlayerData>.Instance.Gems != null ? SingletonMonobehavior<PlayerData>.Instance.Gems.amount.ToString("D") : "NULL";
		UpdateLevelInfo();
		
		
		UpdateAbilityGraphics();
    }
	
	/// <summary>
	/// Maps a stat to its icon sprite name; any stat not listed gets an empty name.
	/// </summary>
	public static string getStatSprite(UnitStatType statType) {
		switch(statType) {
			case UnitStatType.Armor:
			return "UI_PowerUps_Icon_Armor";
			case UnitStatType.Attack:
			return "UI_PowerUps_Icon_Attack";
			case UnitStatType.AttackSpeed:
			return "UI_PowerUps_Icon_AttackSpeed";
			case UnitStatType.Crush:
			return "UI_PowerUps_Icon_Crush";
			case UnitStatType.Health:
			return "UI_PowerUps_Icon_Health";
			case UnitStatType.Range:
			return "UI_PowerUps_Icon_Range";
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Counts each label to the current amount over half a second; it runs after an upgrade starts
	/// or completes, so the labels follow the spending.
	/// </summary>
	private void UpdateCurrency() {
		if(goldAmount != null && SingletonMonobehavior<PlayerData>.Exists) {
			TweenLabelValue.Begin(goldAmount.gameObject, 0.5f, (int)(SingletonMonobehavior<PlayerData>.Instance.Gold.amount));
		}
		if(graviteAmount != null && SingletonMonobehavior<PlayerData>.Exists) {
			TweenLabelValue.Begin(graviteAmount.gameObject, 0.5f, (int)(SingletonMonobehavior<PlayerData>.Instance.Gems.amount));		
		}
	}
	/// <summary>
	/// Non-standard entities hide the unit strength/weakness block and show a single tower text
	/// instead. Both layouts still take their two icons from the damage type.
	/// </summary>
	void DisplayStrengthWeaknessInfo() {
	
		if (infoType == "standard"){ //standard entity
			
			strengthLabel.text = SingletonMonobehavior<PersistentDataManager>.Instance.GetUnitStrengthString(currentUnitCardData.damageType);
			weaknessLabel.text = SingletonMonobehavior<PersistentDataManager>.Instance.GetUnitWeaknessString(currentUnitCardData.damageType);
			
		}else {// this is a tower
			UnitStrengthWeakness.SetActive(false);
			TowerStrengtheWeakness.gameObject.SetActive(true);
			TowerStrengtheWeakness.text = SingletonMonobehavior<PersistentDataManager>.Instance.GetTowerStrengthString(currentUnitCardData.baseEntityType);
			
		}
		strengthSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeIconStrength(currentUnitCardData.damageType);
		weaknessSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeIconWeakness(currentUnitCardData.damageType);



	}
	
	public override void OnStateResult(object result) {
		// Results come here when a child state closes, or from OnEnter when the card data holds a
		// stored result. Each kind goes to the same handler the widget callbacks use, with a null
		// timed item.
		if(result is CurrencyScreen.Context) {
			CurrencyScreen.Context context = result as CurrencyScreen.Context;
			if(context != null) {
				if(context.success && context.GoldPurchasedListener != null) {
					// buying gold is go
					context.GoldPurchasedListener();
				}
			}
		}
		else if(result is UpgradeProgressionInformation) {
			OnUpgradeComplete(null, result);
		}
		else if(result is TimedUpgradeUnitAbility.Result) {
			OnAbilityUpgradeComplete(null, result as TimedUpgradeUnitAbility.Result);
		}
	}

	void OnUpgradeStarted() {
		UpdateCurrency();
	}
	/// <summary>
	/// Example: a unit reaching level 4 sets Level to 4 and logs label
	/// unittype-&lt;type&gt;-and-levelis-4 with value 4. If the new upgrade entity's portrait name
	/// differs from the old one, the portrait is flagged to reload when the fade ends.
	/// </summary>
	void OnUpgradeComplete(TimedUpgradeItem timedItem, object result) {
	
		UpgradeProgressionInformation progressionInformation = result as UpgradeProgressionInformation;
		bool refreshPortraitTexture = false;
		if(progressionInformation != null) {
			currentUnitCardData.Level = progressionInformation.currentNumericalUnitLevel;
			string newPortrait = SingletonMonobehavior<PersistentDataManager>.Instance.GetEntityEntry(progressionInformation.currentUpgradeEntity, "portrait");
			refreshPortraitTexture = newPortrait != currentUnitCardData.portraitTexture;
			currentUnitCardData.portraitTexture = newPortrait;
		}
			
		//post in GA
		if(GoogleAnalyticsV3.instance != null) {
			GoogleAnalyticsV3.instance.LogEvent("upgrade", "upgradeevent", "unittype-"+currentUnitCardData.baseEntityType+"-and-levelis-"+currentUnitCardData.Level, (long) currentUnitCardData.Level);
		}

		// The stats grid fades out over 0.5 s first. The fly-to-portrait animation, sound and
		// portrait reload all wait for that fade to finish; the level button is disabled right
		// away.
		TweenAlpha tween = TweenAlpha.Begin(UpgradeStatsGrid.gameObject, 0.5f, 0f);
		levelUpButton.ButtonEnabled(false);
		
		tween.SetOnFinished(() => {
			// Do stuff to the scene after the tween completes!
			AnimateStatItems();
			PlayUnitUpgradeAnimation();
			
			MasterAudio.PlaySoundAndForget(upgradeSound);
			
			if(refreshPortraitTexture) {
				RefreshUnitTexture();
			}
		});
		
		UpdateCurrency();
		
		this.InvokeAsCoroutine(() => {
			// update after tween finishes
			UpdateLevelInfo();
		}, 1);
	}
	
	public void UpdateLevelInfo() {
		// Looks up the upgrade for the unit's current level; null means the unit is at max level.
		currentItem = SingletonMonobehavior<DataProvider>.Instance.UpgradeData.GetUpgradeItem(currentUnitCardData.baseEntityType, currentUnitCardData.Level);
		if(currentItem != null) {
			// Callbacks and item are set again on every rebuild, so the widget always refers to
			// the upgrade for the new level.
			levelUpButton.SetOnUpgradeComplete(this.OnUpgradeComplete);
			levelUpButton.SetOnUpgradeStarted(this.OnUpgradeStarted);
			levelUpButton.SetTimedItem(currentItem);
			levelLabel.text = currentUnitCardData.Level.ToString();
		}
		else {
			levelUpButton.gameObject.SetActive(false);
			levelLabel.text = Localization.Get("MAX_LEVEL");
		}
		
		
		if(abilityIcon != null) {
			if(infoType == "standard") {
				abilityIcon.spriteName = currentUnitCardData.iconSpawnSpriteName;
			}else {
				abilityIcon.gameObject.SetActive(false);
			}
		}
		
		// Clear out arrows
		while(UpgradeStatsGrid.transform.childCount > 0) {
			// The loop only ends if childCount drops after each call, so each destroyed child has
			// to leave the grid at once.
			NGUITools.Destroy(UpgradeStatsGrid.transform.GetChild (0).gameObject);
			
		}
		
		// Add new icons
		UpgradeStatTypeDifference[] typeDifferences = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.getUnitDifferences(currentUnitCardData.baseEntityType, currentUnitCardData.Level);
		for(int i = 0; i < typeDifferences.Length; i++) {
			UpgradeStatTypeDifference difference = typeDifferences[i];
			GameObject upgradeStatObj = NGUITools.AddChild(UpgradeStatsGrid.gameObject, UpgradeItemPrefab);
			if(upgradeStatObj != null) {
				UpgradeStatItem upgradeStatItem = upgradeStatObj.GetComponent<UpgradeStatItem>();
				// Example: a differencePercent of 15 shows "+15%" next to that stat's icon.
				upgradeStatItem.UpgradePercentChange.text = "+" + difference.differencePercent.ToString() + "%";
				upgradeStatItem.UpgradeItemSprite.spriteName = getStatSprite(difference.statType);
			}
		}
		
		// reposition
		UpgradeStatsGrid.Reposition();
	}
	
	private void UpdateAbilityGraphics() {
		currentAbility = SingletonMonobehavior<DataProvider>.Instance.UpgradeData.GetUpgradeUnitAbility(currentUnitCardData.baseEntityType);
		AbilityInformation abilityInformation = SingletonMonobehavior<DataProvider>.Instance.AbilityData.GetAbilityByType(currentUnitCardData.baseEntityType);
		
		// The description is looked up under the ability name plus "_description".
		abilityDescription.text = Localization.Get(abilityInformation.abilityName + "_description");

		if(currentAbility != null) {
			// Example: abilityLevel 3 gives level 2, so the title shows 3, locks 0 and 1 are
			// hidden and lock 2 stays shown. abilityLevel 1 gives level 0, and the title shows the
			// localized NEW instead of a number.
			int level = currentAbility.abilityLevel - 1;
			
			abilityUpButton.SetOnUpgradeStarted(this.OnUpgradeStarted);
			abilityUpButton.SetOnUpgradeComplete(this.OnAbilityUpgradeComplete);
			abilityUpButton.SetTimedItem(currentAbility);
			abilityTitle.text = Localization.Get(abilityInformation.abilityName) + " " + Localization.Get("ability") + " " + (level == 0 ? Localization.Get("NEW") : currentAbility.abilityLevel.ToString());
			// Exactly three locks are touched, so abilityLocks needs at least three entries.
			for(int i = 0; i < 3; i++) {
				bool coloring = i < level;
				abilityLocks[i].SetActive(!coloring);
			}
		}
		else {
			// No further ability upgrade exists: all locks are hidden and the upgrade button is
			// removed.
			abilityTitle.text = Localization.Get(abilityInformation.abilityName) + " " + Localization.Get("ability") + " " + Localization.Get("MAX_LEVEL");
			for(int i = 0; i < 3; i++) {
				abilityLocks[i].SetActive(false);
			}
			abilityUpButton.gameObject.SetActive(false);
		}
	}
	
	public override void OnEnter() {
		if(GoogleAnalyticsV3.instance != null) {
			GoogleAnalyticsV3.instance.LogScreen("Unit Upgrades");
		}
		
		if(GoogleAnalyticsV3.instance != null){
			GoogleAnalyticsV3.instance.LogScreen("viewing upgrades for unit type "+currentUnitCardData.baseEntityType);
		}
		
		// A result stored on the card data is replayed once on entry and then cleared, so entering
		// the screen again does not apply it a second time.
		if(currentUnitCardData.result != null) {
			OnStateResult(currentUnitCardData.result);
			currentUnitCardData.result = null;
		}
	}
	
	public override object OnExit() {
		// The particles are turned off on leaving; PlayUnitUpgradeAnimation turns them back on.
		UnitParticleSystem.SetActive(false);
		return null;
	}
	
	private void RefreshUnitTexture() {
		UnitTexture.mainTexture = (Texture)Resources.Load(Globals.PORTRAITS_PATH + currentUnitCardData.portraitTexture);
	}
	
	/// <summary>
	/// Counterpart of OnUpgradeComplete for abilities, with no fade. The unlock effect is spawned
	/// beside the lock at result.level, that lock is hidden, and the panel is rebuilt after the
	/// delay.
	/// </summary>
	private void OnAbilityUpgradeComplete(TimedUpgradeItem timedItem, object result) {
		abilityUpButton.ButtonEnabled(false);
		TimedUpgradeUnitAbility.Result unitAbilityResult = result as TimedUpgradeUnitAbility.Result;
		
		if(unitAbilityResult != null) {
			// result.level indexes abilityLocks directly, so it has to be a valid index into that
			// array.
			NGUITools.AddChild(abilityLocks[unitAbilityResult.level].transform.parent.gameObject, abilityUnlockFXPrefab);
			abilityLocks[unitAbilityResult.level].SetActive(false);
		}
		PlayUnitUpgradeAnimation();
		
		MasterAudio.PlaySoundAndForget(upgradeSound);
		
		UpdateCurrency();
		
		this.InvokeAsCoroutine(() => {
			// update after upgrade finishes
			UpdateAbilityGraphics();
		}, 1);
	}
	
	/// <summary>
	/// Each stat arrow moves over 0.5 s to the portrait's world position while shrinking to zero,
	/// so the arrows look as if they fly into the unit.
	/// </summary>
	protected void AnimateStatItems() {
		for(int i = 0; i < UpgradeStatsGrid.transform.childCount; i++) {
			GameObject child = UpgradeStatsGrid.transform.GetChild(i).gameObject;
			GameObject centerChild = child;
			TweenPosition.Begin(centerChild, 0.5f, UnitTexture.transform.position, true);
			TweenScale.Begin(centerChild, 0.5f, Vector3.zero);
		}
	}
	
	protected void PlayUnitUpgradeAnimation() {
		// play flash animation
		UITweener[] tweeners = UnitTexture.GetComponents<UITweener>();
		for(int i = 0; i < tweeners.Length; i++) {
			UITweener tweener = tweeners[i];
			if(tweener != null) {
				tweener.enabled = true;
				tweener.ResetToBeginning();
			}
		}
		
		// Turning the object off and then on restarts the particle effect, even if it is still
		// active from an earlier upgrade.
		UnitParticleSystem.SetActive(false);
		UnitParticleSystem.SetActive(true);
	}
}
