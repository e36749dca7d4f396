/*
 * Each late update, moves a targeting reticle with the mouse. The cursor ray is projected onto the
 * ground plane; the reticle snaps to the closest rail point when RailManager finds one, and
 * otherwise follows the plane hit. Releasing the left button kills the reticle.
 */
using UnityEngine;

public class SaviorRailTargetReticle : DefaultSaviorTargetReticle {


    protected override void LateUpdate() {
        if (dying) {
            return;
        }

        Camera cameraForLayer = NGUITools.FindCameraForLayer(0);

        Vector3 hitPoint;
        bool didHitPlane;

        Ray ray = cameraForLayer.ScreenPointToRay(Input.mousePosition);
        // The plane passes through the origin with an upward normal, which means the y = 0 ground.
        didHitPlane = UtilsMath.RayPlaneIntersection(out hitPoint, ray, Vector3.up, Vector3.zero);
        Vector3 closestPointOnRail;
        //move the cursor with the rail, or with the mouse
        int closestRailId = SingletonMonobehavior<RailManager>.Instance.ClosestRailIdToPoint(hitPoint, out closestPointOnRail);
        // An id of -1 means no rail is close enough to snap to.
        bool closeToRail = (closestRailId != -1);
        if (closeToRail) {
            transform.position = closestPointOnRail;
        } else if (didHitPlane){
            transform.position = hitPoint;
            Vector3 cameraEulers = cameraForLayer.transform.rotation.eulerAngles;
            // Keeps only the camera's yaw, so the reticle lies flat while facing the camera's
            // heading.
            cameraEulers.x = cameraEulers.z = 0;
            transform.rotation = Quaternion.Euler(cameraEulers);
        }

        if (Input.GetMouseButtonUp(0)) {
            Kill();
        }
    }
}
