/*
 * Repeatedly applies power along the rail at the deploy point for the savior's lifetime. Deploy
 * starts a repeating damage coroutine and schedules a stop that cancels it and recycles the
 * savior.
 */
using System;
using UnityEngine;
public class SaviorNuke : SaviorAlongRailBase
{
	private Coroutine damageHandle;

	public SaviorNuke()
	{
	}

	public override void DeploySavior(SaviorType saviorType, int playerTeamId, int deployRailId, UnityEngine.Vector3 deployLocation)
	{
		base.DeploySavior(saviorType, playerTeamId, deployRailId, deployLocation);
		base.transform.position = deployLocation;
		this.SpawnEffect();
		// The handle is kept so StopDamagingRail can cancel the repeat. The values 0.1 and
		// saviorSpeed are passed as its timings.
		this.damageHandle = UnityExtensions.InvokeRepeatingAsCoroutine(this, new Action(this.DamageViaRail), 0.1f, this.baseData.saviorSpeed);
		UnityExtensions.InvokeAsCoroutine(this, new Action(this.StopDamagingRail), this.baseData.saviorLifetime);
	}

	protected void StopDamagingRail()
	{
		if (this.damageHandle != null)
		{
			base.StopCoroutine(this.damageHandle);
			// Clearing the handle keeps a later call from stopping the coroutine twice.
			this.damageHandle = null;
		}
		this.RecycleSavior();
	}

	protected void DamageViaRail()
	{
		this.ApplyPowerAlongPath();
	}
}
