/*
 * Clicking enters the state named by stateToEnter, daily bonus by default.
 */
using UnityEngine;

public class EnterStateButton : MonoBehaviour
{	public string stateToEnter = Const.S_DailyBonus;

	void OnClick()
	{	StateMachineManager.Instance.EnterState(stateToEnter);
	}
}
