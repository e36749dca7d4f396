using UnityEngine;

public class TutorialStateClickDragButton : TutorialState
{
	public string buttonObjectUniqueName;

	protected UIButton button;
	protected DragDeployButton dragButton;

	override public void OnEnterState()
	{
		base.OnEnterState();

		//grab the button
		button = Utils.FindUniqueNamedObjectComponent<UIButton>(buttonObjectUniqueName);

		//if not valid, then quit reporting
		if(button == null)
		{
			Debug.LogError(name + " didnt not run. Can not find button: " + buttonObjectUniqueName + " did you remove the unique name option?");
			MoveToNextState();
			return;
		}

		//register for button clicks
		EventDelegate.Add(button.onClick, OnButtonClicked);

		//highlight the button this time
		UIWidget widget = button.tweenTarget.GetComponent<UIWidget>();
		controller.HighlightClickWidget(widget);

		//grab drag button
		dragButton = button.GetComponent<DragDeployButton>();
		if(dragButton)
		{
			//stop the spawning actions by creating an empty area for it
			Bounds emptyBounds = new Bounds();
			dragButton.SetDeployArea(emptyBounds);

			//register for button deploying
			EventDelegate.Add(dragButton.onDeploy, OnDeployed);
		}

		//pause game while waiting for player to do this
		Pause();
	}

	override public void OnExitState()
	{
		base.OnExitState();

		//unregister from button clicks
		if(button)
			EventDelegate.Remove(button.onClick, OnButtonClicked);

		//reset the position
		if(dragButton)
		{
			dragButton.ResetDeployArea();

			//unregister deploy delegate
			EventDelegate.Remove(dragButton.onDeploy, OnDeployed);
		}

		//unpause as done explaining
		Unpause();
	}

	//The button has been clicked, can then explain it
	protected virtual void OnButtonClicked()
	{
		//unregister from button clicks, disable the hightlight stuff
		EventDelegate.Remove(button.onClick, OnButtonClicked);
		controller.Unhighlight();

		//move on next frame due to buttons running code on button releases
		MoveToNextState(1);
	}

	//The button has been deployed
	protected virtual void OnDeployed()
	{
		//unregister deploy delegate
		EventDelegate.Remove(dragButton.onDeploy, OnDeployed);

		//act as if the user clicked it
		OnButtonClicked();
	}
}
