/*
 * Exposes one sprite slot, set in the editor, for a damage type.
 */
using UnityEngine;

internal class OffScreenCallout : MonoBehaviour {
	public UISprite damageTypeSprite;
}
