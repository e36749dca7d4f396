using UnityEngine;

/// <summary>
/// Savior deployment is along a rail.
/// </summary>
public class SaviorRailDrag : SaviorDrag
{
    /// <summary>
    /// Written by ClosestRailToMouse on every GetRailNumber call, so Deploy uses the position from
    /// its own lookup.
    /// </summary>
    private Vector3 spawnPosition;

    /// <summary>
    /// Constructor
    /// </summary>
    public SaviorRailDrag(TeamSaviorInfo info, int playerId) : base(info, playerId)
    {

    }

    /// <summary>
    /// Spawns the savior on the rail under the mouse, or reports a failed location.
    /// </summary>
    public override void Deploy()
    {
        // Passing false clears the rail highlight as the drag ends. A result of -1 means no rail
        // is near the mouse.
        int rail = GetRailNumber(false);

        if (rail != -1)
        {
            CommandSpawnRailSavior spawnCommand = new CommandSpawnRailSavior(playerId, saviorInfo, rail, spawnPosition);
            SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(spawnCommand);
        }
        else
        {
            Camera battleCamera = NGUITools.FindCameraForLayer(0);

            Ray mouseRay = battleCamera.ScreenPointToRay(Input.mousePosition);

            // When no rail matches, the failed location is reported as the point under the mouse
            // on the ground plane.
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
        // Passing true highlights the matching rail while dragging.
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
