using UnityEngine;

public class TutorialController : InitializationBehavior
{
	//set up controller and manage
	public TutorialStateControl stateControl;

	public override void Initialize()
	{
		//set up state controller
		stateControl.Setup(this, transform);	//as parent it to this

		//register battle start command (BattleManager resets the UI's states as the fight starts, dropping a guide entered at the intro)
		CommandController.Instance.RegisterAction(CommandId.BattleStart, OnIntroStart);
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();

		//if valid, unregister from intro start
		if(SingletonMonobehavior<CommandController>.Exists)
			CommandController.Instance.UnregisterAction(CommandId.BattleStart, OnIntroStart);
	}

	//intro has started, do TUX
	protected void OnIntroStart(Command cmd)
	{
		StartTutorial();
	}

	//starts the tutorial system
	public void StartTutorial()
	{
		StateMachineManager.Instance.EnterState("TutorialGuideScreen");
		Unhighlight();
		stateControl.StartTutorialStates();
	}

	//moves to the next state, ends the tutorial once the last state is done
	public void MoveToNextState()
	{
		//if UI doesn't exist then quit
		if(SingletonMonobehavior<TutorialGuideScreen>.Exists == false)
			return;

		//if true returned then quit
		if(stateControl.MoveToNextState())
		{
			StateMachineManager.Instance.Pop();
			DestroyObject(gameObject);
		}
	}

	//used for turning off user control for other states
	public void CameraLock(bool lockMovement, bool lockZoom)
	{
		if(CommandController.Exists)
		{
			//block camera movement
			CommandLockCameraControls broadcastCmd = new CommandLockCameraControls(lockMovement, lockZoom);
			CommandController.Instance.BroadcastCommand(broadcastCmd);
		}
	}

	//removes the current highlight
	public void Unhighlight()
	{
		//if ui doesnt exist then quit
		if(SingletonMonobehavior<TutorialGuideScreen>.Exists == false)
			return;

		SingletonMonobehavior<TutorialGuideScreen>.Instance.Unhighlight();
	}

	/// <summary>
	/// Highlights a widget to encourage clicking it.
	/// </summary>
	/// <param name="widget">Widget.</param>
	public void HighlightClickWidget(UIWidget widget)
	{
		//if ui doesnt exist then quit
		if(SingletonMonobehavior<TutorialGuideScreen>.Exists == false)
			return;

		SingletonMonobehavior<TutorialGuideScreen>.Instance.HighlightClickWidget(widget);
	}

	/// <summary>
	/// Highlights a widget to encourage dragging it to a specific place.
	/// </summary>
	/// <param name="widget">Widget.</param>
	/// <param name="dragTo">Drag target position.</param>
	/// <param name="dragToSize">Drag target size.</param>
	public void HighlightDragWidget(UIWidget widget, Vector3 dragTo, Vector3 dragToSize)
	{
		//if ui doesnt exist then quit
		if(SingletonMonobehavior<TutorialGuideScreen>.Exists == false)
			return;

		SingletonMonobehavior<TutorialGuideScreen>.Instance.HighlightDragWidget(widget, dragTo, dragToSize);
	}

	//shows a popup and optional highlight
	public void HighlightExplainWidget(UIWidget widget, string explainText)
	{
		//if ui doesnt exist then quit
		if(SingletonMonobehavior<TutorialGuideScreen>.Exists == false)
			return;

		SingletonMonobehavior<TutorialGuideScreen>.Instance.HighlightExplainWidget(widget, explainText);
	}

	//returns the button of the fullscreen button
	public UIButton GetFullscreenButton()
	{
		if(SingletonMonobehavior<TutorialGuideScreen>.Exists == false)
			return null;

		return SingletonMonobehavior<TutorialGuideScreen>.Instance.GetFullScreenButton();
	}

	//displays an explaination popup
	public GuidePopupExplaination ShowPopupExplaination(GameObject popupPrefab)
	{
		if(SingletonMonobehavior<TutorialGuideScreen>.Exists == false)
			return null;

		return SingletonMonobehavior<TutorialGuideScreen>.Instance.ShowPopupExplaination(popupPrefab);
	}
}
