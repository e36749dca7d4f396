/*
 * Placeholder screen whose exit button pops every state machine back to its top state.
 */
using UnityEngine;

public class ComingSoonScreen : MonoBehaviour
{
    public UIButton exitButton;
    public string stateMachine = "ComingSoon";

    protected void Awake()
    {
        if (exitButton)
            EventDelegate.Add(exitButton.onClick, OnExitButtonPressed);
    }


	/// <summary>
	/// Virtual so subclasses can replace what exiting does.
	/// </summary>
	protected virtual void OnExitButtonPressed()
    {
        SingletonMonobehavior<StateMachineManager>.Instance.PopToTop(false);
    }
	
}
