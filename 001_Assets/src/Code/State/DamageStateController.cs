using UnityEngine;

[System.Serializable]
public class DamageStateController : DamageStateControllerBase {

	/// <summary>
	/// Handed to the base class unchanged by GetDamageStates; null unless assigned.
	/// </summary>
	public GameObject[] damageStates = null;
	public GameObject destroyedState = null;

	protected override GameObject[] GetDamageStates() {
		return damageStates;
	}

	/// <summary>
	/// Returns destroyedState as set, or null if unassigned.
	/// </summary>
	protected override GameObject GetDestroyState() {
		return destroyedState;
	}
}
