/*
 * SyncData copies this object's world position into the button's pos field.
 */
using UnityEngine;

public class WorldMapButtonStub : MonoBehaviour
{
	public WorldMapButton button = new WorldMapButton();

	public void SyncData() => button.pos = transform.position;
}
