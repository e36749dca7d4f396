using UnityEngine;

public class TutorialStateClickButton : TutorialState
{
	public string buttonObjectUniqueName;

	protected UIButton button;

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

		UIWidget widget = button.tweenTarget.GetComponent<UIWidget>();
		controller.HighlightClickWidget(widget);

		//pause game while waiting for player to do this
		Pause();
	}

	override public void OnExitState()
	{
		base.OnExitState();

		//unregister from button clicks
		if(button)
			EventDelegate.Remove(button.onClick, OnButtonClicked);

		//unpause as done explaining
		Unpause();
	}

	//The button has been clicked, can then explain it
	protected virtual void OnButtonClicked()
	{
		//unregister from button clicks, disable the hightlight stuff
		EventDelegate.Remove(button.onClick, OnButtonClicked);
		controller.Unhighlight();
		MoveToNextState(1);
	}
}
