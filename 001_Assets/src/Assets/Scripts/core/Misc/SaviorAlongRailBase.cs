/*
 * A savior bound to one rail. Deploying records the rail, the savior's percentage along that rail,
 * the target mask and the active path id at that rail. ApplyPowerAlongPath uses those values to
 * hit entities on that path around the stored or a given percentage, within the savior's radius.
 * The effect spawning lays copies of a prefab along the rail on both sides of the savior.
 * Recycling clears the spawned effects before the base recycling runs.
 */
using UnityEngine;

public class SaviorAlongRailBase : SaviorBase
{
	#region Private Members

	private int _railId;
	private float _percentageAlongRail;
	private int _spawnAlongPathId;
	
	#endregion
	
	#region Public Members
	
	public Transform effectParent;
	public GameObject effectPrefab;
	public float effectWidth = 0.5f;
	
	#endregion

	#region Properties

	public int RailId
	{		
		get{ return _railId; }
		protected set{ _railId = value; }
	}
	
	public float PercentageAlongRail
	{		
		get{ return _percentageAlongRail; }
		protected set{ _percentageAlongRail = value; }
	}
	
	public int SpawnAlongPathId
	{		
		get{ return _spawnAlongPathId; }
		protected set{ _spawnAlongPathId = value; }
	}

	#endregion
	
	#region Protected Functions
	
	protected override void RecycleSavior()
	{
		// Effects are cleared first because base recycling returns this object to the pool.
		this.CancelEffect();
		
		base.RecycleSavior();
	}
	
	protected void CancelEffect()
	{
		if (effectParent)
		{
			Utils.RecycleChildren(effectParent);
		}
	}
	
	protected void SpawnEffect()
	{
		this.SpawnEffectAlongRail(effectPrefab, effectWidth, effectParent);
	}
	
	protected void SpawnEffectAlongRail(GameObject prefabToSpawn, float prefabWidth, Transform parent)
	{
		this.SpawnObjectsAlongRail(this.transform.position, this.baseData.saviorRadius, this.baseData.saviorRadius, prefabToSpawn, prefabWidth, parent);
	}
	
	/// <summary>
	/// Collects rail points up to distanceBefore behind point, reverses them so they run in rail
	/// order, then appends points up to distanceAfter ahead. It then spawns prefabs along each
	/// segment between consecutive points. effectParent must be set, since its local y lifts every
	/// point.
	/// </summary>
	protected void SpawnObjectsAlongRail(Vector3 point, float distanceBefore, float distanceAfter, GameObject prefabToSpawn, float prefabWidth, Transform parent)
	{
		var rm = RailManager.Instance;

		
		var pathBefore = rm.GetRailPointArray();
		var countBefore = rm.GetPathPointsBefore(this.RailId, point, distanceBefore, pathBefore, 0);
		System.Array.Reverse(pathBefore, 0, countBefore);
		var count = rm.GetPathPointsAfter(this.RailId, point, distanceAfter, pathBefore, countBefore);
		
		var curr = pathBefore[0];
		
		curr.y += this.effectParent.localPosition.y;
		
		for (int i = 1; i < count; ++i)
		{
			var next = pathBefore[i];
			
			// Repeated points are skipped so that no zero-length segment is spawned along.
			if( next == curr )
			{
				continue;
			}
			
			
			next.y += this.effectParent.localPosition.y;
			var dir = next - curr;
			
			Utils.SpawnAlongLine(curr, next, dir, prefabToSpawn, prefabWidth, parent);
			
			curr = next;
		}
	}

	protected void FindSpawnAlongPathId()
	{
		this.SpawnAlongPathId = RailManager.Instance.ActivePathIdAtRail(this.RailId);
	}

	public void ApplyPowerAlongPath()
	{
		Utils.AoeOnPathEntities(this.SpawnAlongPathId, this.RailId, this.PercentageAlongRail, this.baseData.saviorRadius, this.targetMask, this.overlapCircleCollision, this.AoeRailEffectCallback);
	}

	public void ApplyPowerAlongPath(float percentage)
	{
		Utils.AoeOnPathEntities(this.SpawnAlongPathId, this.RailId, percentage, this.baseData.saviorRadius, this.targetMask, this.overlapCircleCollision, this.AoeRailEffectCallback);
	}

	#endregion
	
	#region Functions
	
	/// <summary>
	/// RailId is set before FindSpawnAlongPathId, which reads it.
	/// </summary>
	public virtual void DeploySavior(SaviorType type, int playerId, int deployRailId, Vector3 deployLocation)
	{
		base.DeploySavior(type, playerId);

		this.RailId = deployRailId;

		this.PercentageAlongRail = RailManager.Instance.PercentOnRail(this.RailId, deployLocation, 0.0f);

		this.SetupTargetMask(playerId);
		this.FindSpawnAlongPathId();
	}

	#endregion
}
