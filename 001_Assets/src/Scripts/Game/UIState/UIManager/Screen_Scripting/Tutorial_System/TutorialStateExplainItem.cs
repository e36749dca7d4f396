using UnityEngine;

public class TutorialStateExplainItem : TutorialState
{
	public string widgetObjectUniqueName;
	[Multiline]
	public string explainText;

	protected UIButton button;

	int frameStart;

	public bool shouldPause = true;

	override public void OnEnterState()
	{
		base.OnEnterState();

		//grab the widget
		UIWidget widget = Utils.FindUniqueNamedObjectComponent<UIWidget>(widgetObjectUniqueName);

		//if not valid, then quit reporting
		if(widget == null)
		{
			Debug.LogError(name + " didnt not run. Can not find button: " + widgetObjectUniqueName);
			MoveToNextState();
			return;
		}

		//so it can be ignored for first frame
        frameStart = Time.frameCount;

		//get fullscreen button
		button = controller.GetFullscreenButton();
		button.gameObject.SetActive(true);

		//register for button clicks
		EventDelegate.Add(button.onClick, OnButtonClicked);

		controller.HighlightExplainWidget(widget, explainText);

		if(shouldPause)
			Pause();
	}

	override public void OnExitState()
	{
		base.OnExitState();

		//unregister from button clicks
		if(button)
		{
			button.gameObject.SetActive(false);
			EventDelegate.Remove(button.onClick, OnButtonClicked);
		}

		//unpause as done explaining
		Unpause();
	}

	//the screen has been clicked, move to next thing
	protected virtual void OnButtonClicked()
	{
		//if this is the first frame then bail (we eat the click)
		if(Time.frameCount == frameStart)
			return;

		//unregister from button clicks, disable the hightlight stuff
		EventDelegate.Remove(button.onClick, OnButtonClicked);
		controller.Unhighlight();
		button.gameObject.SetActive(false);
		MoveToNextState();
	}
}
