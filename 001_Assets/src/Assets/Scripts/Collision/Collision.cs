/*
 * Base for colliders that keep a CollisionTile and refresh it on request.
 */
using UnityEngine;

public abstract class Collision : MonoBehaviour
{
	protected CollisionTile currTile;


	public abstract void UpdateCollisionTile();
}
