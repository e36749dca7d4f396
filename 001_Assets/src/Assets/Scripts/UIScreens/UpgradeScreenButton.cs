/*
 * On click, enters the "Upgrade" state with no context data.
 */
using UnityEngine;

public class UpgradeScreenButton : MonoBehaviour
{
	private void OnClick()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState("Upgrade", null);
	}
}
