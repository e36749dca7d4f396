/*
 * Plays the optional intro tween when the overlay starts, and once IntroFinished is called, waits
 * displayTime seconds, then pops the state stack and broadcasts ReadySetGoFinished.
 */
using UnityEngine;

public class BattleStartOverlay : UIScreen {
	public UIPlayTween introTween;
	public float displayTime;

	void Start()
	{
		StartIntro();
	}

	void StartIntro()
	{
		if(introTween)
		{
			introTween.gameObject.SetActive(true);
			introTween.Play(true);	
		}
	}

	public void IntroFinished()
	{
		this.InvokeAsCoroutine(EndIntro, displayTime);
	}


	void EndIntro()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.PopToTop( false );
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand( new UserCommand( CommandId.ReadySetGoFinished ) );
	}

}
