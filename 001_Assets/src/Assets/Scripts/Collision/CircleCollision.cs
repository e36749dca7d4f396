/*
 * Keeps a circle collider registered in the CollisionManager tile under its center and in at most
 * one rail segment, and tests circle overlap on the XZ plane. OnEnable adds it to a tile,
 * UpdateCollisionTile moves it when its tile changes, and OnDisable takes it out of both tile and
 * segment. Awake must run first so myEntity is found for the rail checks.
 */
using UnityEngine;
using System;

[DisallowMultipleComponent]
public class CircleCollision : Collision
{
	#region Set In Editor
	[Range(MinCircleRadius, MaxCircleRadius)]
	public float radius = MaxCircleRadius;
	#endregion

	[NonSerialized]
	public EntityBase myEntity;
	[NonSerialized]
	public bool onEdgeOfRail;


	public const float MinCircleRadius = 0.1f;
	public const float MaxCircleRadius = 0.425f;
	public const float ForwardCollisionDot = 0.7f;


	CollisionRailSegment currRailSegment;
	float currRailPercent;


	/// <summary>
	/// Ignores railId and returns the percent last passed to UpdateRailSegment.
	/// </summary>
	public virtual float GetCurrentRailPercent(int railId)
	{
		return currRailPercent;
	}


	public bool OnRail(int railId)
	{
		return myEntity != null && myEntity.railPosition.railId == railId;
	}


	protected void Awake()
	{
		myEntity = GetComponent<EntityBase>();
	}


	void OnEnable()
	{
		// Off the grid the tile is null, so the circle stays unregistered until a later
		// UpdateCollisionTile lands it on a tile.
		var newTile = SingletonMonobehavior<CollisionManager>.Instance.GetTileFromPosition(transform.position);
		if (newTile != null)
			newTile.AddCircle(this);
		currTile = newTile;
	}


	void OnDisable()
	{
		if (currTile != null)
		{
			currTile.RemoveCircle(this);
			currTile = null;
		}

		// A null segment detaches the circle from its current segment and resets the percent to 0.
		UpdateRailSegment(0, null, 0.0f);

		if (onEdgeOfRail && myEntity != null)
		{
			if (SingletonMonobehavior<RailManager>.Instance != null)
				SingletonMonobehavior<RailManager>.Instance.RemoveCollisionFromEdge(this, myEntity.railPosition.railId);
		}
	}


	void OnDrawGizmos()
	{
		if (enabled)
			Gizmos.color = Color.green;
		else
			return;

		Utils.GizmosDrawCircleXz(transform.position, radius, true);
	}


	public override void UpdateCollisionTile()
	{
		var newTile = SingletonMonobehavior<CollisionManager>.Instance.GetTileFromPosition(transform.position);
		// Tile lists change only when the tile changes, so repeated calls inside one tile cost
		// just the lookup.
		if (newTile != currTile)
		{
			if (currTile != null)
				currTile.RemoveCircle(this);

			if (newTile != null)
				newTile.AddCircle(this);

			currTile = newTile;
		}
	}


	public virtual void UpdateRailSegment(int railId, CollisionRailSegment newRailSegment, float railPercent)
	{
		// Passing the same segment keeps its membership and only updates the percent.
		if (newRailSegment != currRailSegment)
		{
			if (currRailSegment != null)
				currRailSegment.RemoveCircle(this);

			if (newRailSegment != null)
				newRailSegment.AddCircle(this);

			currRailSegment = newRailSegment;
		}

		this.currRailPercent = railPercent;
	}


	/// <summary>
	/// Unlike UpdateRailSegment, this leaves currRailSegment and the percent as they are.
	/// </summary>
	public void RemoveFromRailSegment()
	{
		if (currRailSegment != null)
			currRailSegment.RemoveCircle(this);
	}


	public bool IsColliding(CircleCollision other)
	{
		return IsColliding(other.transform.position, other.radius);
	}


	public bool IsColliding(Vector3 pos, float rad)
	{
		// Only this component's enabled flag is checked; the other circle counts even when
		// disabled.
		if (!enabled)
			return false;

		return UtilsMath.CircleToCircleXz(this.transform.position, radius, pos, rad);
	}
}
