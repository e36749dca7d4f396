/*
 * On Start, puts a UIButtonColor on this object into its Disabled state.
 */
using UnityEngine;

public class NGUIStartDisabled : MonoBehaviour
{
	void Start()
	{
		UIButtonColor myButton = GetComponent<UIButtonColor>();
		if(myButton)
		{
			myButton.SetState(UIButtonColor.State.Disabled,true);
		}
	}
}
