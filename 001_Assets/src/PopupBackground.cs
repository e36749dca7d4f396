/*
 * Shared popup frame: the exit button pops to the top state, and the back button pops one state.
 */
using UnityEngine;

public class PopupBackground : MonoBehaviour
{
    public UIButton ExitButton;
	public UIButton BackButton;

	private void Start()
	{
		if (ExitButton != null)
		{
			EventDelegate closePopup = EventDelegate.Set(ExitButton.onClick, OnPopupExitPressed );
		}
		
		if (BackButton!=null)
		{
			// The back button is shown only when the state stack is deeper than 2, e.g. depth 3,
			// and is hidden otherwise.
			if(SingletonMonobehavior<StateMachineManager>.Instance.getStateDepth() > 2 )
			{
				BackButton.gameObject.SetActive(true);
				EventDelegate.Set(BackButton.onClick, OnBackButtonPressed );
			}
			else 
			{
				BackButton.gameObject.SetActive(false);
			}
		}
	}

	void OnPopupExitPressed()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.PopToTop(false);
	}

	void OnBackButtonPressed()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(false);
	}
}
