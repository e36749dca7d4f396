using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Keeps navigation history as a stack whose top is the current state. A state lower down stays in
/// history while hibernated or, under an overlay, still visible.
/// </summary>
public class StateMachineManager : SingletonMonobehavior<StateMachineManager>
{
    /// <summary>
    /// Overlay records how the state was entered. State and Context are fixed once the node is
    /// built.
    /// </summary>
    public class StateHistoryNode
    {
		public bool Overlay = false;
		State state;
		object context;
        public StateHistoryNode(State state, object context, bool overlay = false)
        {
            this.State = state;
            this.Context = context;
			Overlay = overlay;
        }

		public State State
		{
		    get { return state; }
		    private set { state = value; }
		}
		public object Context
		{
		    get { return context; }
		    private set { context = value; }
		}
    }
    private static UIRoot uiRoot;
	public static UICamera uiCamera;
	public StateHistoryNode CurrentStateNode
	{
		get
		{
			if(stateHistoryStack.Count < 1)
			{
				return null;
			}
			return stateHistoryStack.Peek();
		}
	}
    public void Update()
    {
        //Handle back button
        if(Input.GetKeyDown(KeyCode.Escape) )
        {
			if (stateHistoryStack.Count < 1)
			{
				return;
			}
			StateHistoryNode currentNode = stateHistoryStack.Peek();

            // This finds the spawned screen because SpawnStatePrefab parents it under the state
            // object.
            var screen = currentNode.State.gameObject.GetComponentInChildren<UIScreen>();
            if (screen == null)
            {
                return;
            }
			if(screen.allowBackButtonPressed)
			{
				// With history, back pops. On the root state, back is handed to the screen.
				if(stateHistoryStack.Count > 1)
				{
					Pop();
				}
				else
				{
					screen.OnBackButtonPressed();
				}
			}
        }
    }

    StateMachine[] stateMachines;
    //HISTORY NAVIGATION//
    Stack<StateHistoryNode> stateHistoryStack = new Stack<StateHistoryNode>();

    protected override void Awake()
    {
        base.Awake();
        var go = gameObject;
        DontDestroyOnLoad(go);

        //Set up references to State Machines
        stateMachines = GetComponentsInChildren<StateMachine>(true);
        //Set up uiCamera reference
        uiCamera = GetComponentInChildren<UICamera>();
		uiRoot = gameObject.GetComponentInChildren<UIRoot>();
    }
		
	public State EnterState(string stateName, object contextData = null, bool dontTween=false, System.Action onComplete=null, bool Overlay = false)
	{
		// These are cleared even when the entry is refused below.
		Toast.ClearAllToasts();
        UIMessage.ClearAllMessages();

        //find the state machine that has a state with a name that matches the incoming state
        if (string.IsNullOrEmpty(stateName))
        {
            return null;
        }
        State[] currentStateMachine = null;

        // Machine lookup ignores case, and a later machine with a match wins. The state loop below
        // still requires the name to match exactly, or null is returned.
        foreach (var machine in stateMachines)
        {
            foreach (var state in machine.states)
            {
                if (Utils.EqualIgnoreCase(state.StateName, stateName))
                {
                    currentStateMachine = machine.states;
                    break;
                }
            }
        }

		//Do not enter a new state until old states are entirely out of the way.
		if(stateHistoryStack.Count > 0 && CurrentStateNode.State.IsTweening)
		{
			return null;
		}
		
        //If we never found it, then this was an invalid state push.
        if (currentStateMachine == null)
        {
			Debug.LogError("Could not find StateMachine that has State: " + name);
            return null;
        }
        for (int i = 0; i < currentStateMachine.Length; i++)
        {
            State currentState = currentStateMachine[i];
            if (!string.IsNullOrEmpty(currentState.StateName) && currentState.StateName.Equals(stateName))
            {
				// Asking for the current state again returns it without re-entering it.
				if(stateHistoryStack.Count > 0 && CurrentStateNode.State == currentState)
				{
					return currentState;
				}
				// Overlays and the first state are pushed without exiting anything, so the state
				// underneath stays visible.
				if(currentState.Overlay || Overlay || stateHistoryStack.Count == 0)
				{
					stateHistoryStack.Push(new StateHistoryNode(currentState,  contextData, currentState.Overlay || Overlay));
					currentState.Enter( contextData, dontTween, onComplete);
				}
				else{	
					//currently overlayedState
					
					if(CurrentStateNode.Overlay && stateHistoryStack.Count > 1)
					{
						var topNode = stateHistoryStack.Pop();
						var secondNode = stateHistoryStack.Peek();
						stateHistoryStack.Push(topNode);
						
						secondNode.State.Exit(null, true, true);
					}
					//end currently overlayedState

					CurrentStateNode.State.Exit(
					delegate(object result)
			        {
			            //push and initiate the intended state
						stateHistoryStack.Push(new StateHistoryNode(currentState,  contextData));
			            currentState.Enter( contextData, dontTween, onComplete, result);
			        }, dontTween, true);
				}
                return currentState;
            }
        }
		return null;
	}

    /// <summary>
    /// Exits the top state without forcing hibernation, then re-enters the one below without a
    /// tween, passing it the exit result.
    /// </summary>
    public void Pop(bool dontTween=false, System.Action onComplete=null)
    {
        if (stateHistoryStack == null)
        {
            return;
        }
        if (stateHistoryStack.Count > 0)
        {
            if (CurrentStateNode.State.IsTweening)
            {
                return;
            }
        }
        //Cannot pop back if the history is empty
        if (stateHistoryStack.Count < 1)
        {
            return;
        }
        //Clear the top of the stack and Pop it
        StateHistoryNode currentState = stateHistoryStack.Pop();
        //Store the next state down to return to
        StateHistoryNode previousState;
        // Peek throws when the last node has just been popped; that case means there is no state
        // to return to.
        try
        {
            previousState = stateHistoryStack.Peek();
        }
        catch (InvalidOperationException)
        {
            previousState = null;
        }
        //Go back to last state
        //If we have ran out of states to go back to, first exit the current state, and then call back to OnComplete action
        currentState.State.Exit(
        delegate(object result)
        {
            //Re-enter top of the stack
            StateHistoryNode node = previousState;
            if (node != null)
            {
                previousState.State.Enter(previousState.Context, true, onComplete, result);
            }
            else if (onComplete != null)
            {
                onComplete();
            }
        }, dontTween, false);
    }
    /// <summary>
    /// Chains Pops through onComplete until one state remains. Only the first Pop honours
    /// dontTween.
    /// </summary>
    public void PopToTop(bool dontTween=false)
    {
        if (stateHistoryStack.Count > 1)
        {
            Pop(dontTween, PopToTop);
        }
    }
    /// <summary>
    /// The parameterless overload is the one picked as the Action callback above.
    /// </summary>
    void PopToTop()
    {
        if (stateHistoryStack.Count > 1)
        {
            Pop(true, PopToTop);
        }
    }

    /// <summary>
    /// Returns null if nothing is found at the Resources path; otherwise it returns a new instance.
    /// </summary>
    public GameObject GetStatePrefab(string prefabPath)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        if (prefab == null)
        {
            return null;
        }
        return Instantiate<GameObject>(prefab);
    }
    /// <summary>
    /// Destroys every instance in history without calling OnExit or any exit callbacks.
    /// </summary>
    public void ResetAllStateMachines()
    {
        while (stateHistoryStack.Count > 0)
        {
            StateHistoryNode node = stateHistoryStack.Pop();
            node.State.ClearState();
        }
    }
    public static UIRoot GetUIRoot()
    {
        return uiRoot;
    }

    /// <summary>
    /// Also true when the history is empty.
    /// </summary>
    public bool IsAtTop()
    {
        return (stateHistoryStack.Count <= 1);
    }
    public int getStateDepth()
    {
        return stateHistoryStack.Count;
    }
}
