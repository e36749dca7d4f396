/*
 * Clickable marker for an EntityPathSwitch: it registers itself with the switch on Awake, asks the
 * switch to advance to its next path on mouse down, and FaceNewPath turns it along the rail the
 * switch now leads onto.
 */
using UnityEngine;

public class EntityPathVisualSwitch : MonoBehaviour {
    Transform myTransform;
    public EntityPathSwitch linkedPathChanger;

    void Awake() {
        myTransform = transform;
        linkedPathChanger.SetVisualSwitch(this);
    }

    public void OnMouseDown() {
        ChangePathIfCan();
    }

    public void ChangePathIfCan() {
        linkedPathChanger.ChangeToNextPath();
    }

    public void FaceNewPath() {
        int nextHeadDirection = linkedPathChanger.DirectionId;
        bool directionIsHeadOnRail = nextHeadDirection == 0;
        EntityRail nextAttachedRail = linkedPathChanger.NextRail;

        // Direction 0 samples the rail's first point and any other direction samples its last
        // point.
        int testPoint = directionIsHeadOnRail ? 0 : nextAttachedRail.PointCount-1;
        Vector3 directionAtNextHeadRail = nextAttachedRail.GetDirectionAtPoint(testPoint, nextHeadDirection);
        myTransform.LookAt(myTransform.position + directionAtNextHeadRail);
    }
}
