/*
 * Reveals a newly gained savior from SpellCardData. OnCreate fills the name, description and icon,
 * and uses a purple back when the cost type is not Free. After screenTweenInTime it runs StartFX,
 * which plays a sound and particles and then calls RemoveSillhouette after startFXTime to tween
 * the icon colour. Continue pops the state and broadcasts LevelCleanUp.
 */
using UnityEngine;
using System;

class NewSavior : UIScreen
{
	public ParticleSystem upgradeFX;
	public ParticleSystem persistentFX;

	public UILabel description;
	public UILabel UnitDisplayName;
	public UISprite iconSprite;
	public UISprite iconBack;
	public UIButton continueButton;

	public float screenTweenInTime = .5f;
	public float startFXTime = 0.15f;

	SpellCardData data;

	public override void OnCreate(object contextData) 
	{
		var temp = contextData;
		base.OnCreate( temp );

		// Hooked before the type check, so continue still works when the data is the wrong type.
		EventDelegate.Add(continueButton.onClick, OnOkButtonPressed);

		data = contextData as SpellCardData;
		if( data == null )
		{
			Debug.LogError("Incorrect Data Type");
			return;
		}
		UnitDisplayName.text = Localization.Get(data.saviorType.ToString());
		// The description key is the savior type name plus "_Description".
		description.text = Localization.Get(data.saviorType.ToString()+"_Description");
		iconSprite.spriteName= data.saviorSpriteName;

		if( data.costType != SlotType.Free ) 
		{
			iconBack.spriteName = "UI_IconBack_Purple_01";
		}

		this.InvokeAsCoroutine(StartFX, screenTweenInTime);
	}

	public void RemoveSillhouette()
	{
		TweenColor tween;
		tween = iconSprite.gameObject.GetComponent<TweenColor>();
		if( tween != null )
		{
			tween.enabled = true;
			tween.PlayForward();
		}
	}

	public void StartPersistentFX()
	{
		if( persistentFX != null )
		{
			persistentFX.gameObject.SetActive( true );
			persistentFX.Play();
		}
	}

	public void StartFX()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget( "Banner_FXStart" );
		if( upgradeFX != null )
		{
			upgradeFX.gameObject.SetActive( true );
			upgradeFX.Play();
		}
		this.InvokeAsCoroutine (RemoveSillhouette, startFXTime);
	}

	// attach to continueButton
	public void OnOkButtonPressed()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(false);
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand( new UserCommand(CommandId.LevelCleanUp) );
		// Hiding the button stops further presses from popping again and rebroadcasting
		// LevelCleanUp.
		continueButton.gameObject.SetActive( false );
	}
}
