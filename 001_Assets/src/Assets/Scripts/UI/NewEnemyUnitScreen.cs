/*
 * Shows an enemy unit type from the UnitCardData passed in as context, over a paused battle.
 * OnCreate pauses the battle, records that the type has been shown, and fills a 3D unit preview,
 * the localized name and description, and the damage-type strength and weakness. OnEnter wires the
 * continue button. Both the button handler and OnDestroy unpause the battle, and the handler also
 * pops this screen from the state machine.
 */
using UnityEngine;
internal class NewEnemyUnitScreen : UIScreen
{
	private UnitCardData unitCardData;
	public UIUnitView UnitView;
	public UILabel UnitDescription;
	public UILabel UnitDisplayName;
	public UILabel strengthLabel;
	public UILabel weaknessLabel;
	public UISprite StrengthDamageSprite;
	public UISprite WeaknessDamageSprite;
	public UIButton continueButton;

	/// <summary>
	/// Localization keys whose translated text starts the strength and weakness lines.
	/// </summary>
	private string strongerKey = "Stronger";
	private string weakerKey = "Weaker";
	public NewEnemyUnitScreen()
	{
	}

	public override void OnCreate(object contextData)
	{
		// The pause and the CommandPaused broadcast come first, so the game stays paused even when
		// OnCreate returns early on missing data or a missing prefab.
		if (SingletonMonobehavior<BattleManager>.Exists)
		{
			SingletonMonobehavior<BattleManager>.Instance.SetPaused(true);
		}
		if (SingletonMonobehavior<CommandController>.Exists)
		{
			SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandPaused());
		}
		base.OnCreate(contextData);
		this.unitCardData = (contextData as UnitCardData);
		if (this.unitCardData == null)
		{
			Debug.LogError("Unit Card Data Null!");
			return;
		}
		float num = this.CalculateViewScale(this.unitCardData.relativeHeightScale);
		GameObject prefab = SingletonMonobehavior<BattleManager>.Instance.GetPrefab(this.unitCardData.baseEntityType);
		if (prefab == null)
		{
			return;
		}
		// The flag is keyed by the entity type's name and is written only after a prefab is found,
		// so a type with no prefab is never recorded as shown.
		PlayerPrefs.SetInt(this.unitCardData.baseEntityType.ToString(), 1);
		if (SingletonMonobehavior<PlayerDataManager>.Exists)
		{
			SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.launchedEnemyScreen = false;
		}
		this.UnitView.SetPrefab(prefab, "UnitIdle", num);
		this.UnitDisplayName.text = Localization.Get(this.unitCardData.baseEntityType.ToString());
		this.UnitDescription.text = Localization.Get(this.unitCardData.baseEntityType.ToString() + "_description");
		// Appending with += keeps any text the label already holds as a prefix.
		this.strengthLabel.text += Localization.Get(this.strongerKey) + " " + Localization.Get(SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeStrength(this.unitCardData.damageType).ToString());
		this.weaknessLabel.text += Localization.Get(this.weakerKey) + " " + Localization.Get(SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeWeakness(this.unitCardData.damageType).ToString());
		this.StrengthDamageSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeIconStrength(this.unitCardData.damageType);
		this.WeaknessDamageSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeIconWeakness(this.unitCardData.damageType);
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("NewMatchUp", 1f, null, 0f, null);
	}

	public override void OnEnter()
	{
		base.OnEnter();
		// Set replaces earlier listeners, so entering the screen again does not stack duplicate
		// handlers.
		EventDelegate.Set(this.continueButton.onClick, new EventDelegate.Callback(this.OnOkButtonPressed));
	}

	/// <summary>
	/// Maps a relative height to a view scale between 0.5 and 1.5. For 0.5, (1-0.5)/0.5 = 1 is
	/// positive, 1 squared is clamped to 0.5, giving 1.5. For 2, the ratio is -0.5, squared 0.25,
	/// giving 0.75. For 1 the ratio is 0 and the result is 1.
	/// </summary>
	private float CalculateViewScale(float xzRelativeScale)
	{
		float num = (1f - xzRelativeScale) / xzRelativeScale;
		float num2 = 1f;
		float value = -1f;
		if (num > 0f)
		{
			value = 1f;
		}
		num = Mathf.Clamp(num * num, 0f, 0.5f);
		num2 += num * value;
		return num2;
	}
	public void OnDestroy()
	{
		if (SingletonMonobehavior<BattleManager>.Exists)
		{
			SingletonMonobehavior<BattleManager>.Instance.SetPaused(false);
		}
	}
	public void OnOkButtonPressed()
	{
		// The state is popped before unpausing; OnDestroy unpauses as well.
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(false, null);
		if (SingletonMonobehavior<BattleManager>.Exists)
		{
			SingletonMonobehavior<BattleManager>.Instance.SetPaused(false);
		}
	}

}
