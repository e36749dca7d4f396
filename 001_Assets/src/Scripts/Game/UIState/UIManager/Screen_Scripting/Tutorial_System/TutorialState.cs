using UnityEngine;
using System.Collections;

//most tutorial states should derive from this class as it take care of the boilerplate things that are often used
public abstract class TutorialState : MonoBehaviour
{
	protected TutorialController controller;

	//set my controller
	public virtual void AssignController(TutorialController newController)
	{
		controller = newController;
	}

	protected virtual void MoveToNextState()
	{
		controller.MoveToNextState();
	}

	//moves to next state after some frames
	protected virtual void MoveToNextState(int framesToWait)
	{
		StartCoroutine(MoveToNextStateCoroutine(framesToWait));
	}

	IEnumerator MoveToNextStateCoroutine(int frames)
	{
		while(frames > 0)
		{
			yield return null;
			frames--;
		}

		MoveToNextState();
	}

	//When this state is entered
	public virtual void OnEnterState()
	{

	}

	//When this state is exited
	public virtual void OnExitState()
	{
		//force unpause
		Unpause();
	}

	//pause time
	protected void Pause()
	{
		Time.timeScale = 0;
	}

	//unpause time
	protected void Unpause()
	{
		Time.timeScale = 1;
	}
}
