using UnityEngine;

public class SaviorHeal : SaviorAlongRailBase {
	public override void DeploySavior(SaviorType saviorType, int playerTeamId, int deployRailId, Vector3 deployLocation) {
		// Override default activation method
		base.DeploySavior(saviorType, playerTeamId, deployRailId, deployLocation);
		
		// Update current position
		transform.position = deployLocation;
		
		SpawnEffect();
		
		// Heal over time
		this.InvokeRepeatingAsCoroutine(HealViaRail, 0.1f, baseData.saviorSpeed);
		
		// Timer to stop
		this.InvokeAsCoroutine(StopHealingRail, baseData.saviorLifetime);
	}
	
	protected void StopHealingRail() {
		// Stop all coroutines
		StopAllCoroutines();
		
		// need to stop particle and wait until it's gone
		Utils.InvokeWhenParticleSystemsAreFinished(this, RecycleSavior, true);
	}
	
	// Behavior
	protected void HealViaRail() {
		ApplyPowerAlongPath();
	}
}
