/*
 * Base for ability components, configured from ability data through SetAbilityData.
 */
using UnityEngine;

public abstract class AbilityBase : MonoBehaviour {

	public abstract void SetAbilityData(AbilityData data);

}
