/*
 * Runs a troll truck along the deploy rail. Deploy instantiates the truck, snaps the savior to the
 * nearest rail point, initialises the truck as a non-colliding entity owned by the player and
 * subscribes to its Finished event. When the truck finishes, its kill count becomes unitsAffected,
 * the truck is disabled and its path reset, the handler is removed and the truck is destroyed
 * before the savior recycles. ProcessSaviorKills uses up the consumable only if the truck killed
 * something.
 */
using System;
using UnityEngine;
public class SaviorTrollTruck : SaviorAlongRailBase
{
	public GameObject TruckPrefab;

	public EntityBase truckEntity;

	public TrollTruck trollTruck;

	public SaviorTrollTruck()
	{
	}

	public override void DeploySavior(SaviorType saviorType, int playerId, int deployRailId, UnityEngine.Vector3 deployLocation)
	{
		base.DeploySavior(saviorType, playerId, deployRailId, deployLocation);
		GameObject truckPrefab = UnityEngine.Object.Instantiate(this.TruckPrefab);
		this.truckEntity = truckPrefab.GetComponent<EntityBase>();
		PathPointInfo pathPointInfo = SingletonMonobehavior<RailManager>.Instance.ClosestPointInfoOnRail(deployRailId, deployLocation);
		base.transform.position = pathPointInfo.closestPointOnPath;
		// Passing false keeps the truck's prefab-local pose, now relative to the snapped savior.
		this.truckEntity.transform.SetParent(base.transform, false);
		this.truckEntity.transform.LookAt(pathPointInfo.closestPointOnPath + pathPointInfo.pathDirection);
		EntityIntializeInfo entityIntializeInfo = new EntityIntializeInfo()
		{
			enableCollision = false,
			playerId = playerId,
			railId = deployRailId,
			startingHealth = 3.40282347E+38f,
			type = EntityType.SaviorTrollTruck,
			damageType = DamageType.Melee
		};
		this.truckEntity.Initialize(entityIntializeInfo);
		this.trollTruck = this.truckEntity.GetComponent<TrollTruck>();
		this.trollTruck.enabled = true;
		// The truck follows the savior's own child BezierPath, which OnTruckFinished resets.
		this.trollTruck.path = base.GetComponentInChildren<BezierPath>();
		this.trollTruck.CallUponTheDestructiveForceThatIsTheTrollTruck(playerId);
		this.trollTruck.Finished += new Action(this.OnTruckFinished);
	}

	private void OnTruckFinished()
	{
		this.trollTruck.cleanedUp = true;
		// Kills are copied before recycling so ProcessSaviorKills sees the truck's count.
		this.unitsAffected = this.trollTruck.UnitsKilled;
		this.trollTruck = this.truckEntity.GetComponent<TrollTruck>();
		this.trollTruck.enabled = false;
		this.trollTruck.path.ResetPath();
		// Delegate equality lets this remove the handler added in DeploySavior.
		this.trollTruck.Finished -= new Action(this.OnTruckFinished);
		UnityEngine.Object.Destroy(this.truckEntity.gameObject);
		this.RecycleSavior();
	}

	protected override void ProcessSaviorKills()
	{
		if (this.unitsAffected > 0)
		{
			base.UseConsumeableSavior();
		}
	}
}
