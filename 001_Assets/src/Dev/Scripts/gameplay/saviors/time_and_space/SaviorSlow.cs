/*
 * Places a slow effect on the rail for the savior's lifetime. Deploy moves the savior to the
 * point, spawns the effect, requests one Slow buff from BuffManager and schedules its own recycle
 * after that same lifetime.
 */
using System;
using UnityEngine;
public class SaviorSlow : SaviorAlongRailBase
{
	public SaviorSlow()
	{
	}

	public override void DeploySavior(SaviorType saviorType, int playerTeamId, int deployRailId, UnityEngine.Vector3 deployLocation)
	{
		base.DeploySavior(saviorType, playerTeamId, deployRailId, deployLocation);
		base.transform.position = deployLocation;
		this.SpawnEffect();
		this.ApplySlowBuff();
		UnityExtensions.InvokeAsCoroutine(this, new Action(this.RecycleSavior), this.baseData.saviorLifetime);
	}

	public void ApplySlowBuff()
	{
		// The buff takes saviorPower as strength and lasts saviorLifetime. It is placed by rail id
		// and percentage along the rail, covers saviorRadius and is filtered by targetMask.
		SingletonMonobehavior<BuffManager>.Instance.SpawnBuff(BuffType.Slow, this.baseData.saviorPower, this.baseData.saviorLifetime, this.RailId, this.PercentageAlongRail, this.baseData.saviorRadius, this.targetMask);
	}
}
