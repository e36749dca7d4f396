/*
 * Pause overlay whose exit button restores normal time and hides the menu.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	public UIEventListener theCheatButton;
	public UIEventListener theExitButton;

	void OnEnable()
	{
		// Subscribing on enable and unsubscribing on disable keeps handlers from stacking when the
		// menu is toggled.
		theCheatButton.onPress += CheatButtonPressed;
		theExitButton.onPress += ExitButtonPressed;
	}

	void OnDisable()
	{
		theCheatButton.onPress -= CheatButtonPressed;
		theExitButton.onPress -= ExitButtonPressed;
	}

	void Start () {
	
	}

	public void CheatButtonPressed(GameObject obj, bool isPressed)
	{

	}
		
	/// <summary>
	/// isPressed is not checked, so this runs on the first press event; deactivating the object
	/// unsubscribes before a release arrives.
	/// </summary>
	public void ExitButtonPressed(GameObject obj, bool isPressed)
	{
	    Time.timeScale = 1.0f;
		gameObject.SetActive(false);
	}
}
