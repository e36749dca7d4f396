using UnityEngine;

/// <summary>
/// Savior deployment is in the world.
/// </summary>
public class SaviorGroundDrag : SaviorDrag
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public SaviorGroundDrag(TeamSaviorInfo info, int playerId) : base(info, playerId)
    {
    }

    /// <summary>
    /// Spawns the savior on the ground under the mouse.
    /// </summary>
    public override void Deploy()
    {
        // Finds the camera rendering layer 0 to cast the mouse ray from.
        Camera battleCamera = NGUITools.FindCameraForLayer(0);

        Ray mouseRay = battleCamera.ScreenPointToRay(Input.mousePosition);

        Vector3 position;
        // Intersects the mouse ray with the ground plane through the origin, facing up, which is y
        // = 0.
        UtilsMath.LinePlaneIntersection(out position, mouseRay.origin, mouseRay.direction, Vector3.up, Vector3.zero);

        CommandSpawnGroundSavior spawnCommand = new CommandSpawnGroundSavior(playerId, saviorInfo, position);
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(spawnCommand);
    }

    /// <summary>
    /// Can deploy if mouse releases.
    /// </summary>
    public override bool CanDeploy()
    {
        return true;
    }
}
