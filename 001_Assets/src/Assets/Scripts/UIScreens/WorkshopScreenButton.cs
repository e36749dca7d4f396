/*
 * On click, enters the "Workshop" state with no context data.
 */
using UnityEngine;

public class WorkshopScreenButton : MonoBehaviour
{
	private void OnClick()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState("Workshop", null);
	}
}
