/*
 * Awake spawns one instance per damage prefab plus an optional destroyed-state instance, parents
 * each to trans at zero local position and rotation, and hands them to the base class through the
 * two overrides.
 */
using UnityEngine;

public class DamageStatePrefabController : DamageStateControllerBase
{
	public GameObject[] damagePrefabStates;
	public GameObject destroyedPrefabState;
	protected GameObject[] damageStates;
	protected GameObject destroyedState;

	protected override void Awake()
	{
		base.Awake();
		damageStates = new GameObject[damagePrefabStates.Length];
		for (int i = 0; i < damageStates.Length; i++)
		{
			GameObject asset = damagePrefabStates[i];
			GameObject go = GameObject.Instantiate(asset) as GameObject;
			// A failed spawn is logged and its slot is left null, so indices still line up with
			// damagePrefabStates.
			if (go == null)
			{
				Debug.LogError("Failed to spawn damage state: ");
				continue;
			}
			Transform goTransform = go.transform;
			goTransform.parent = trans;
			goTransform.localPosition = Vector3.zero;
			goTransform.localRotation = Quaternion.identity;
			damageStates[i] = go;
		}

		// Without a destroyed prefab, destroyedState stays null.
		if (destroyedPrefabState)
		{
			GameObject go = GameObject.Instantiate(destroyedPrefabState) as GameObject;
			if (go)
			{
				destroyedState = go;
				Transform goTransform = go.transform;
				goTransform.parent = trans;
				goTransform.localPosition = Vector3.zero;
				goTransform.localRotation = Quaternion.identity;
			}
			else
			{
				Debug.LogError("Failed to spawn destroyed state: ");
			}
		}
	}

	protected override GameObject[] GetDamageStates()
	{
		return damageStates;
	}

	protected override GameObject GetDestroyState()
	{
		return destroyedState;
	}
}
