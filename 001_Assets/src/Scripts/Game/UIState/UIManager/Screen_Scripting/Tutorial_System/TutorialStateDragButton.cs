using UnityEngine;

public class TutorialStateDragButton : TutorialState
{
	public string buttonObjectUniqueName;
	public Vector2 dragToScreenPos;
	public Vector2 deployAreaSize = new Vector2(200, 200);

	protected DragDeployButton button;

	override public void OnEnterState()
	{
		base.OnEnterState();

		//grab the button
		button = Utils.FindUniqueNamedObjectComponent<DragDeployButton>(buttonObjectUniqueName);

		//if not valid, then quit reporting
		if(button == null)
		{
			Debug.LogError(name + " didnt not run. Can not find button: " + buttonObjectUniqueName + " did you remove the unique name option?");
			MoveToNextState();
			return;
		}

		//register for button deploying
		EventDelegate.Add(button.onDeploy, OnDeployed);

		//set the bounds (we assume it is always in the same spot)
		//initialize the drag button with this area
		Vector3 widgetSize = new Vector3(deployAreaSize.x, deployAreaSize.y, 1024f);
		Bounds deployArea = new Bounds(dragToScreenPos, widgetSize);
		button.SetDeployArea(deployArea);

		//highlight drag widget the bounds
		UISprite widget = button.dragSprite;
		controller.HighlightDragWidget(widget, dragToScreenPos, deployAreaSize);

		//pause game while waiting for player to do this
		Pause();
	}

	override public void OnExitState()
	{
		base.OnExitState();

		//unregister from button clicks
		if(button)
			EventDelegate.Remove(button.onDeploy, OnDeployed);

		//unpause as done explaining
		Unpause();
	}

	//The button has been clicked, can then explain it
	protected virtual void OnDeployed()
	{
		//unregister from button clicks, disable the hightlight stuff
		EventDelegate.Remove(button.onDeploy, OnDeployed);
		button.ResetDeployArea();
		controller.Unhighlight();

		//move on next frame due to buttons running code on button releases
		MoveToNextState(1);
	}
}
