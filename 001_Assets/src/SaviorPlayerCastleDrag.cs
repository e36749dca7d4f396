using UnityEngine;

/// <summary>
/// Savior deployment is along a rail and spawned at the closest spawn point.
/// </summary>
public class SaviorPlayerCastleDrag : SaviorDrag
{
    /// <summary>
    /// Set by GetRailNumber to the point on the closest rail. Deploy may replace it with a spawn
    /// point or a ground hit.
    /// </summary>
    private Vector3 spawnPosition;

    /// <summary>
    /// Constructor
    /// </summary>
    public SaviorPlayerCastleDrag(TeamSaviorInfo info, int playerId) : base(info, playerId)
    {
        
    }

    /// <summary>
    /// Spawns the savior at the spawn point of the rail under the mouse, or reports a failed location.
    /// </summary>
    public override void Deploy()
    {
        // Passing false removes the rail highlight when the savior is released.
        int rail = GetRailNumber(false);

        if (rail != -1)
        {
            //Get the spawn point associated with the rail 
            //if there is none revert back to the rail itself
            int pathSpawn = -1;

            if(SingletonMonobehavior<RailManager>.Exists)
            {
                // If RailManager is absent, pathSpawn stays -1 and the rail itself is used.
                SingletonMonobehavior<RailManager>.Instance.ClosestSpawnPoint(rail, 0, spawnPosition, out pathSpawn);
            }

            //No spawn point. Reset to original.
            if(pathSpawn == -1)
            {
                pathSpawn = rail;
            }
            else
            {
                // RailManager is known to exist here, because pathSpawn was only changed by its
                // ClosestSpawnPoint.
                EntityPath info = SingletonMonobehavior<RailManager>.Instance.GetPathFromId(pathSpawn);
                EntityRail spawnRail = info.pathRails[0];
              
                //Get rail info and send if off.
                pathSpawn = spawnRail.RailId;

                // The spawn path's first rail must have at least two points; points[1] replaces
                // the mouse position.
                spawnPosition = spawnRail.points[1].transform.position;
            }

            CommandSpawnRailSavior spawnCommand = new CommandSpawnRailSavior(playerId, saviorInfo, pathSpawn, spawnPosition);
            SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(spawnCommand);
        }
        else
        {
            // With no rail under the mouse, the mouse ray is intersected with the y = 0 ground
            // plane so the failure is reported where the player released.
            Camera battleCamera = NGUITools.FindCameraForLayer(0);

            Ray mouseRay = battleCamera.ScreenPointToRay(Input.mousePosition);

            UtilsMath.LinePlaneIntersection(out spawnPosition, mouseRay.origin, mouseRay.direction, Vector3.up, Vector3.zero);
            CommandFailedSaviorLocation spawnCommand = new CommandFailedSaviorLocation(playerId, spawnPosition);
            SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(spawnCommand);
        }
    }

    /// <summary>
    /// If you can deploy if mouse releases
    /// </summary>
    public override bool CanDeploy()
    {
        // Also highlights the rail under the mouse on every check during the drag.
        return GetRailNumber(true) != -1;
    }

    /// <summary>
    /// Gets the rail number closest to the mouse.
    /// </summary>
    /// <param name="shouldHighlight">If the rail should be highlighted</param>
    /// <returns></returns>
    private int GetRailNumber(bool shouldHighlight)
    {
        RailManager railManager = SingletonMonobehavior<RailManager>.Instance;

        int rail = railManager.ClosestRailToMouse(Input.mousePosition, out spawnPosition);

        railManager.HighLightRail(rail, shouldHighlight);

        return rail;
    }
}
