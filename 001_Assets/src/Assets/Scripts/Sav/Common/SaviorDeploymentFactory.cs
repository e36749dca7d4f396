using UnityEngine;

/// <summary>
/// Creates a deployment handler based on the deployment type
/// </summary>
public static class SaviorDeploymentFactory {
	public static SaviorDeployment Create(SaviorDeploymentType type) {
		// Returns the associated vehicle deploy type
		switch(type) {
		case SaviorDeploymentType.Rail:
			return new SaviorRailDeployment();
		case SaviorDeploymentType.Ground:
			return new SaviorGroundDeployment();
		case SaviorDeploymentType.PlayerCastle:
			return new SaviorPlayerCastleDeployment();
		default:
			return null;
		}
	}
}
