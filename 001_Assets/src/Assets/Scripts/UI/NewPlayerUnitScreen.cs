/*
 * Presents a newly unlocked player unit or tower from UnitCardData. OnCreate fills the portrait,
 * silhouette, localized text and damage icons, then starts a timed effects chain. After
 * screenTweenInTime, StartFX plays the upgrade particles, and startFXTime later FlashSillhouette
 * plays the unlock sound and a color tween. RemoveSillhouette and StartPersistentFX are public
 * hooks that fade the silhouette and start looping particles. The continue button pops the screen
 * and broadcasts a level clean-up command.
 */
using System;
using UnityEngine;
internal class NewPlayerUnitScreen : UIScreen
{
	private UnitCardData unitCardData;
	public UITexture UnitTexture;
	public UITexture UnitSillhouette;
	public ParticleSystem upgradeFX;
	public ParticleSystem persistentFX;
	public UILabel UnitDescription;
	public UILabel UnitDisplayName;
	public UISprite StrengthDamageSprite;
	public UISprite WeaknessDamageSprite;
	public UIButton continueButton;
	public UILabel strengthText;
	public UILabel weaknessText;
	public GameObject UnitStrengthWeakness;
	public UILabel TowerStrengtheWeakness;
	/// <summary>
	/// With the defaults, the upgrade particles start 0.5 s after OnCreate and the silhouette flash
	/// 0.65 s after that, at 1.15 s.
	/// </summary>
	public float screenTweenInTime = 0.5f;
	public float startFXTime = 0.65f;

	public NewPlayerUnitScreen()
	{
	}

	public override void OnCreate(object contextData)
	{
		base.OnCreate(contextData);
		// The listener is attached before the null check, so the button still closes the screen
		// when the card data is missing.
		EventDelegate.Add(this.continueButton.onClick, new EventDelegate.Callback(this.OnOkButtonPressed));
		this.unitCardData = (contextData as UnitCardData);
		if (this.unitCardData == null)
		{ 
			Debug.LogError("Unit Card Data Null!");
			return;
		}
		// Both textures share the one asset loaded from Resources under "tex_" plus the card's
		// portrait name.
		this.UnitTexture.mainTexture = (this.UnitSillhouette.mainTexture = (Texture)Resources.Load("tex_" + this.unitCardData.portraitTexture));
		this.UnitDisplayName.text = Localization.Get(this.unitCardData.baseEntityType.ToString());
		this.UnitDescription.text = Localization.Get(this.unitCardData.baseEntityType.ToString() + "_description");
		// Only entries whose entity_type is "unit" get unit strength and weakness text. Any other
		// type hides that panel and shows a tower strength label instead.
		if (SingletonMonobehavior<PersistentDataManager>.Instance.GetEntityEntry(this.unitCardData.baseEntityType, "entity_type") == "unit")
		{
			// Appending with += keeps the label's existing text as a prefix.
			this.strengthText.text += SingletonMonobehavior<PersistentDataManager>.Instance.GetUnitStrengthString(this.unitCardData.damageType);
			this.weaknessText.text += SingletonMonobehavior<PersistentDataManager>.Instance.GetUnitWeaknessString(this.unitCardData.damageType);
		}
		else
		{
			this.UnitStrengthWeakness.SetActive(false);
			this.TowerStrengtheWeakness.gameObject.SetActive(true);
			this.TowerStrengtheWeakness.text = SingletonMonobehavior<PersistentDataManager>.Instance.GetTowerStrengthString(this.unitCardData.baseEntityType);
		}
		this.StrengthDamageSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeIconStrength(this.unitCardData.damageType);
		this.WeaknessDamageSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeIconWeakness(this.unitCardData.damageType);
		// Starts the delayed chain: StartFX runs after screenTweenInTime and in turn schedules
		// FlashSillhouette.
		this.InvokeAsCoroutine(new Action(this.StartFX), this.screenTweenInTime);
	}

	public void RemoveSillhouette()
	{
		TweenAlpha tweenAlpha = this.UnitSillhouette.gameObject.GetComponent<TweenAlpha>();
		// The tween component is optional; without it on the silhouette object, the call does
		// nothing.
		if (tweenAlpha != null)
		{
			tweenAlpha.enabled = true;
			tweenAlpha.PlayForward();
		}
	}

	public void FlashSillhouette()
	{
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget( "UnitUnlock", 1f , null, 0f, null );
		TweenColor tweenColor = this.UnitSillhouette.gameObject.GetComponent<TweenColor>();
		if (tweenColor != null)
		{
			tweenColor.enabled = true;
			tweenColor.PlayForward();
		}
    }

	public void StartPersistentFX()
	{
		// Particle systems are optional fields; a null reference skips the effect.
		if (this.persistentFX != null)
		{
			this.persistentFX.gameObject.SetActive(true);
			this.persistentFX.Play();
		}
	}

	public void StartFX()
	{
		if (this.upgradeFX != null)
		{
			this.upgradeFX.gameObject.SetActive(true);
			this.upgradeFX.Play();
		}
		this.InvokeAsCoroutine(new Action(this.FlashSillhouette), this.startFXTime);
	}

	public void OnOkButtonPressed()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(false, null);
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(CommandId.LevelCleanUp));
		// Hiding the button stops a second press from popping another state or broadcasting
		// clean-up again.
		this.continueButton.gameObject.SetActive(false);
	}
}
