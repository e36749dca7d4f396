using UnityEngine;

public class TutorialStateHideButton : TutorialState
{
	public bool showButton;
	public string buttonObjectUniqueName;

	override public void OnEnterState()
	{
		base.OnEnterState();

		//find the button
		UIButton refButton = Utils.FindUniqueNamedObjectComponent<UIButton>(buttonObjectUniqueName);
	
		//didnt find the references
		if(refButton == null)
		{
			Debug.LogError(name + " didnt not run. Can not find button: " + buttonObjectUniqueName + " did you remove the unique name option?");
			// still advance so a missing button does not leave the tutorial stuck here
			MoveToNextState();
			return;
		}

		//force the button to specify mode instantly
		refButton.gameObject.SetActive(showButton);

		// state finishes instantly, no waiting
		MoveToNextState();
	}
}
