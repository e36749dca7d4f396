using UnityEngine;

/// <summary>
/// Static class used to create the drag behvaior for saviors.
/// </summary>
public static class SaviorDragFactory
{
    /// <summary>
    /// Returns the drag behavior which matches the info passed in.
    /// </summary>
    public static SaviorDrag Create(TeamSaviorInfo info, int playerId)
    {
        // Stays null for any deployment type not listed, and SaviorButton calls methods on what is
        // returned.
        SaviorDrag deploy = null;

        switch (info.deploymentType)
        {
            case SaviorDeploymentType.Rail:

                deploy = new SaviorRailDrag(info, playerId);

                break;

            case SaviorDeploymentType.Ground:

                deploy = new SaviorGroundDrag(info, playerId);

                break;

			case SaviorDeploymentType.PlayerCastle:
			
				deploy = new SaviorPlayerCastleDrag(info, playerId);
			
				break;
        }

        return deploy;
    }
}
