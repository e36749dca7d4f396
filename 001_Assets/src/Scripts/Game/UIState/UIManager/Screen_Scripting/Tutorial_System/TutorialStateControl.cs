using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TutorialStateControl
{
	//set these up
	public GameObject[] tutorialStatePrefabs;
	List<TutorialState> states;
	int currStateIndex;

	//sets up this class
	public void Setup(TutorialController controller, Transform statesParent)
	{
		states = new List<TutorialState>(tutorialStatePrefabs.Length);

		//go through and instantiate each state gameobject
		for(int i = 0; i < tutorialStatePrefabs.Length; i++)
		{
			GameObject go = tutorialStatePrefabs[i];

			//prefab null, then report
			if(go == null)
			{
				Debug.LogError("Tutorial State at index:" + i + " is null");
				continue;
			}

			//instantiate copy
			GameObject goCopy = (GameObject)GameObject.Instantiate(go);
			if(goCopy == null)
			{
				Debug.LogError("Tutorial State:" + go.name + " could not be instantiated");
				continue;
			}
			
			//try to get the single state component
			TutorialState singleState = goCopy.GetComponent<TutorialState>();
			if(singleState)
				AddStateToList(singleState, controller, statesParent);

			//get this objects potential multi part state holder
			TutorialStateHolder multiStateHolder = goCopy.GetComponent<TutorialStateHolder>();
			if(multiStateHolder == null)
				continue;

			//parent to parent holder and center the transform
			Transform stateTransform = multiStateHolder.transform;
			stateTransform.parent = statesParent;
			stateTransform.localPosition = Vector3.zero;

			//if valid, start adding all of its child states to list
			for(int j = 0; j < multiStateHolder.states.states.Length; j++)
			{
				singleState = multiStateHolder.states.states[j];
				if(singleState)
					AddStateToList(singleState, controller, stateTransform);
			}
		}
	}

	//adds a tutorial state to the list of all states
	void AddStateToList(TutorialState state, TutorialController controller, Transform parent)
	{
		//assign controller
		state.AssignController(controller);

		//add to list
		states.Add(state);

		//parent to tutorial states parent
		Transform stateTransform = state.transform;
		stateTransform.parent = parent;
		stateTransform.localPosition = Vector3.zero;

		//start deactivated
		state.gameObject.SetActive(false);
	}

	//starts the state functionality
	//start with the first tutorial and work your way to the last state completed
	public void StartTutorialStates()
	{
		//start with first state
		currStateIndex = -1;
		MoveToNextState();
	}

	//move to the next tutorial state
	//returns whether end has been reached
	public bool MoveToNextState()
	{
		//if not the first state
		if(currStateIndex >= 0)
		{
			//exit this tutorial step
			TutorialState prevState = states[currStateIndex];
			prevState.OnExitState();

			//disable
			states[currStateIndex].gameObject.SetActive(false);
		}

		//move forward
		currStateIndex ++;

		//sanity check
		if(currStateIndex >= states.Count)
			return true;

		//enable (first: a state may start a coroutine or move on as it enters)
		states[currStateIndex].gameObject.SetActive(true);

		//enter
		states[currStateIndex].OnEnterState();
		return false;
	}
}
