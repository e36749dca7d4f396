/*
 * Drops a series of meteorites along the deploy rail. One strikes at the deploy point at once, and
 * the rest follow at growing delays, alternating ahead of and behind that point along the rail
 * direction. Each meteorite reports back through OnMeteoriteFinish. The storm recycles itself once
 * the finished count reaches subEntityCount.
 */
using System;
using System.Collections;
using UnityEngine;
public class SaviorMeteoriteStorm : SaviorAlongRailBase
{
	public GameObject meteoritePrefab;

	public float timeBetweenStrike = 0.2f;

	public float strikeOffset = 0.2f;

	private int meteoritesHit;

	public SaviorMeteoriteStorm()
	{
	}

	public override void DeploySavior(SaviorType saviorType, int playerTeamId, int deployRailId, UnityEngine.Vector3 deployLocation)
	{
		base.DeploySavior(saviorType, playerTeamId, deployRailId, deployLocation);
		this.effectParent = base.transform;
		this.CreateMeteorites(deployLocation);
	}

	protected void CreateMeteorites(UnityEngine.Vector3 deployLocation)
	{
		// The counter is cleared before any strike, so the finish check counts only this storm's
		// meteorites.
		this.meteoritesHit = 0;
		this.CreateMeteorite(deployLocation);
		PathPointInfo pathPointInfo = SingletonMonobehavior<RailManager>.Instance.ClosestPointInfoOnRail(this.RailId, deployLocation);
		// The direction is flipped when the owning team's pathBackwards is set, so offsets and
		// facing follow that team's travel.
		if (this.OwnerTeamData.pathBackwards)
		{
			pathPointInfo.pathDirection = -pathPointInfo.pathDirection;
		}
		// The loop starts at 1 because the first meteorite was made directly above, giving
		// subEntityCount meteorites in total.
		for (int i = 1; i < this.baseData.subEntityCount; i++)
		{
			float single = this.timeBetweenStrike * i;
			// The angle runs π/2, 3π/2, 5π/2 and so on, so its sine alternates +1 and −1. With
			// subEntityCount 3, a delay of 0.2 and an offset of 0.2, strikes land at the deploy
			// point at 0 s, 0.2 ahead at 0.2 s and 0.2 behind at 0.4 s.
			float single1 = (i - 1) * 3.14159274f + 1.57079637f;
			float single2 = Mathf.Sin(single1) * this.strikeOffset;
			UnityEngine.Vector3 vector3 = pathPointInfo.closestPointOnPath + pathPointInfo.pathDirection.normalized * single2;
			base.StartCoroutine(this.CreateMeteoriteInTime(single, vector3));
		}
	}

	protected IEnumerator CreateMeteoriteInTime(float time, UnityEngine.Vector3 hitLocation)
	{
		yield return new WaitForSeconds(time);
		this.CreateMeteorite(hitLocation);
	}

	protected void CreateMeteorite(UnityEngine.Vector3 hitLocation)
	{
		// Each hit point, offset ones included, is snapped again to the nearest point on the rail.
		PathPointInfo pathPointInfo = SingletonMonobehavior<RailManager>.Instance.ClosestPointInfoOnRail(this.RailId, hitLocation);
		if (this.OwnerTeamData.pathBackwards)
		{
			pathPointInfo.pathDirection = -pathPointInfo.pathDirection;
		}
		GameObject gameObject = ObjectPool.Spawn(this.meteoritePrefab);
		// The meteorite is posed while inactive, so enable-time logic sees its final position and
		// facing.
		gameObject.SetActive(false);
		Transform transforms = gameObject.transform;
		transforms.position = pathPointInfo.closestPointOnPath;
		transforms.LookAt(pathPointInfo.closestPointOnPath + pathPointInfo.pathDirection);
		gameObject.SetActive(true);
		SaviorMeteorite component = gameObject.GetComponent<SaviorMeteorite>();
		component.Setup(this, new Action<SaviorMeteorite>(this.OnMeteoriteFinish));
		component.StartStrike();
	}

	private void OnMeteoriteFinish(SaviorMeteorite meteorite)
	{
		this.meteoritesHit++;
		// The equality test makes the storm finish once, when the last of the subEntityCount
		// meteorites reports in.
		if (this.meteoritesHit == this.baseData.subEntityCount)
		{
			this.FinishStorm();
		}
	}

	private void FinishStorm()
	{
		this.RecycleSavior();
	}
}
