/*
 * Orbits a camera around a sphere at center, turning touch drags, flicks, pinches and move-to
 * commands into positions on that sphere with the camera facing center. Drag deltas go through
 * MoveUsingDeltaVector, which projects onto the sphere of the current zoom radius and rejects
 * points inside two polar cones. dragEnd averages recent deltas into a decaying FlickMove
 * coroutine. Move-to commands run GradualMove along an arc, and once any command has arrived, each
 * interaction restarts a timer that flies the camera back to the last commanded point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
public class CameraOrbit : InitializationBehavior
{

    public float radius = 0;
    public float zoomRadAdjust = 0;
    public Vector3 center = Vector3.zero;

    [Range(0.01f, 1)]
    public float percentZoomSpeed = 0.1f;

    public Vector2 dragMoveSpeed;
    public float autoMoveSpeed = 30f;
    public float flickFriction = 1f;
    public float maxFlickVelocity = 0.5f;
    public float maxFlickTime = 5f;
    public int flickSampleCount = 15;
    public float pitchDampening = 10f;
    /// <summary>
    /// Cone radius and height are also drawn in OnDrawGizmos, so the editor view matches the
    /// collision test.
    /// </summary>
    public float poleConeRadius; // used for calculating collision in the north and south poles.

    /// <summary>
    /// Set once in Awake from center and radius, so changing either later does not move the cones
    /// used by MoveUsingDeltaVector.
    /// </summary>
    private Vector3 _northPolePos;
    private Vector3 _southPolePos;
    private float _percentZoom = .5f;
    private Vector3 _lastMoveToPoint;
    private bool _reachedLastMovetoPoint;
    private Coroutine _inertiaRoutine;
    private Coroutine _moveToCoroutine;
    public float moveToLastPointSeconds = 5f;

    /// <summary>
    /// Recent scaled drag deltas, cleared on touch down and averaged by dragEnd to set the flick.
    /// </summary>
    private Queue<Vector2> dragDeltaHistory = new Queue<Vector2>();

    void Awake()
    {
        _northPolePos = center + Vector3.up * radius;
        _southPolePos = center + Vector3.down * radius;
    }

    public override void Initialize()
    {
        // Gesture handlers are added here and removed in OnDestroy; the command unregister is
        // skipped when the controller no longer exists.
        IT_Gesture.onTouchDownPosE += toucheDownPos;
        IT_Gesture.onDraggingE += drag;
        IT_Gesture.onDraggingEndE += dragEnd;
        IT_Gesture.onPinchE += OnPinch;
        SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.WorldMapMoveCameraToPoint, OnMoveCameraToPointCommand);
    }

    protected override void OnDestroy()
    {
        IT_Gesture.onTouchDownPosE -= toucheDownPos;
        IT_Gesture.onDraggingE -= drag;
        IT_Gesture.onDraggingEndE -= dragEnd;
        IT_Gesture.onPinchE -= OnPinch;
        base.OnDestroy();
        if (SingletonMonobehavior<CommandController>.Exists)
        {
            SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.WorldMapMoveCameraToPoint, OnMoveCameraToPointCommand);
        }
    }

    /// <summary>
    /// _percentZoom 0 gives radius + zoomRadAdjust and 1 gives radius - zoomRadAdjust; with radius
    /// 10, adjust 2 and percent 0.5 the result is 10.
    /// </summary>
    private float currentRadius
    {
        get
        {
            return radius + Mathf.Lerp(zoomRadAdjust, -zoomRadAdjust, _percentZoom);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;

        //outer radius
        Gizmos.DrawWireSphere(center, radius);

        //draw polar cones used for collision
        Vector3 northCenter;

        northCenter = center + Vector3.up * (radius + zoomRadAdjust);
        Utils.GizmosDrawWireCone(northCenter, poleConeRadius, radius + zoomRadAdjust, false);
        Vector3 southCenter;

        southCenter = center + Vector3.down * (radius + zoomRadAdjust);
        Utils.GizmosDrawWireCone(southCenter, poleConeRadius, radius + zoomRadAdjust, true);
        Color oldColor = Gizmos.color;

        //outer zoom radius
        Gizmos.color = new Color(oldColor.r, Gizmos.color.g, Gizmos.color.b, 0.5f);
        Gizmos.DrawWireSphere(center, radius + zoomRadAdjust);
        //inner zoom radius
        Gizmos.DrawWireSphere(center, radius - zoomRadAdjust);
    }


    public void OnMoveCameraToPointCommand(Command cmd)
    {
        // Commands of any other type are ignored.
        CommandWorldMapMoveCameraTo point = cmd as CommandWorldMapMoveCameraTo;
        if (point == null)
            return;
        Action onComplete = point.onFinishedMove;
        // Once set, the flag is never cleared here, so every later interaction re-arms the return
        // timer.
        _reachedLastMovetoPoint = true;
        _lastMoveToPoint = point.point;
        MoveCameraTo(point.point, onComplete);
    }


    private void MoveCameraTo(Vector3 point, Action onComplete = null, float moveSpeedSeconds = 0)
    {
        // center - point normalized becomes the final forward, and scaling it by -currentRadius
        // puts the camera on point's side of the sphere, looking at center.
        Vector3 endPosVector = center - point;
        Vector3 endForward;

        endForward = endPosVector.normalized;

        endPosVector = endForward * -currentRadius;
        Vector3 startPosVector = transform.position - center;

        // An explicit duration, such as the 0.16 s snap, always runs even when the camera is
        // already in place.
        if ((Vector3.Distance(endPosVector, startPosVector) < .1f) && (moveSpeedSeconds == 0f))
        { //don't move if there is no change
            if (onComplete != null)
                onComplete();
            return;
        }

        Vector3 endRight = Vector3.Cross(Vector3.up, endForward);
        float interpTime;
        if (moveSpeedSeconds == 0f)
        {
            // Automatic duration is arc length over autoMoveSpeed; an arc of 60 at speed 30 takes
            // 2 seconds.
            interpTime = UtilsMath.ArcLength(startPosVector, endPosVector, currentRadius) / autoMoveSpeed;
        }
        else
        {
            interpTime = moveSpeedSeconds;
        }
        // Cancels any running flick, return timer or previous move before starting the new one.
        StopAllCoroutines();
        _moveToCoroutine = StartCoroutine(GradualMove(new TransitionData(startPosVector, endPosVector, transform.forward, endForward, transform.right, endRight, interpTime), onComplete));
    }

    IEnumerator GradualMove(TransitionData td, Action onComplete)
    {
        // Positions are reduced to unit directions for the arc, and the radius is blended
        // separately so a zoom change during the move is carried along smoothly.
        float startRadius = td.startPosVector.magnitude;
        td.startPosVector /= startRadius;

        float endRadius = td.endPosVector.magnitude;
        td.endPosVector /= endRadius;

        float interpValue = 0;

        Vector3 move;
        Vector3 right;
        float radiusToUse;

        while ((interpValue += Time.deltaTime) < td.interpTime)
        {
            float time = interpValue / td.interpTime;

            move = Vector3.Slerp(td.startForward, td.endForward, time);
            right = Vector3.Slerp(td.startRight, td.endRight, time);
            // Rotation uses linear time while position below uses eased time, so orientation and
            // travel progress at different rates.
            transform.rotation = Quaternion.LookRotation(move, Vector3.Cross(move, right));

            time = UtilsMath.EaseInOutQuad01(time);
            radiusToUse = Mathf.Lerp(startRadius, endRadius, time);

            transform.position = center + UtilsMath.Arc(td.startPosVector, td.endPosVector, time) * radiusToUse;
            yield return null;
        }
        _moveToCoroutine = null;

        if (onComplete != null)
            onComplete();
    }


    /// <summary>
    /// Positions are relative to center; the forward and right pairs define the start and end
    /// camera bases.
    /// </summary>
    struct TransitionData
    {
        public Vector3 startPosVector;
        public Vector3 endPosVector;
        public Vector3 startForward;
        public Vector3 endForward;
        public Vector3 startRight;
        public Vector3 endRight;
        public float interpTime;

        public TransitionData(Vector3 startPosVector, Vector3 endPosVector, Vector3 startForward, Vector3 endForward, Vector3 startRight, Vector3 endRight, float interpTime)
        {
            this.startPosVector = startPosVector;
            this.endPosVector = endPosVector;
            this.startForward = startForward;
            this.endForward = endForward;
            this.startRight = startRight;
            this.endRight = endRight;
            this.interpTime = interpTime;
        }
    }


    private void toucheDownPos(Vector2 touchPos)
    {
        // Touch input is handled only at state depth 1.
        if(SingletonMonobehavior<StateMachineManager>.Instance.getStateDepth() != 1)
        {
            return;
        }
        dragDeltaHistory.Clear();
        // A touch during a command move stops it and makes a 0.16 s hop onto the current sphere,
        // then re-arms the return timer.
        if (_moveToCoroutine != null)
        {
            StopAllCoroutines();
            _moveToCoroutine = null;
            Vector3 closest = UtilsMath.ProjectOnToSphere(transform.position, center, currentRadius);
            MoveCameraTo(closest, PlayInertiaAgain, 0.16f);
        }
        else
        {
            PlayInertiaAgain();
        }
    }

    private void drag(DragInfo sDrag)
    {
        if (SingletonMonobehavior<StateMachineManager>.Instance.getStateDepth() != 1)
            return;
        // Dragging is ignored while a command move is running.
        if (_moveToCoroutine != null)
            return;

        // Deltas are fractions of the screen, so a 108 pixel drag on a 1080 wide screen gives -0.1
        // before scaling by dragMoveSpeed.x.
        float _deltaX = -sDrag.delta.x / (float)(Screen.width);
        float _deltaY = -sDrag.delta.y / (float)(Screen.height);

        var moveDelta = new Vector2(_deltaX, _deltaY);
        moveDelta.Scale(dragMoveSpeed);
        MoveUsingDeltaVector(moveDelta);

        // Dequeue happens only when Count exceeds flickSampleCount, so the queue holds up to
        // flickSampleCount + 1 samples, 16 with the default.
        if (dragDeltaHistory.Count > flickSampleCount)
        {
            dragDeltaHistory.Dequeue();
        }
        dragDeltaHistory.Enqueue(moveDelta);
    }

    void dragEnd(DragInfo dInfo)
    {
        if (SingletonMonobehavior<StateMachineManager>.Instance.getStateDepth() != 1)
        {
            // Ending a drag outside depth 1 stops every coroutine, flicks and timers included.
            StopAllCoroutines();
            return;
        }
        if (dragDeltaHistory.Count < 1)
        {
            return;
        }
        Vector2 averageDelta = dragDeltaHistory.Aggregate((v1, v2) => v1 + v2) / dragDeltaHistory.Count;
        // With an average magnitude 0.01, friction 1 and deltaTime 0.02 the flick lasts 0.5 s;
        // results are capped at maxFlickTime, and flicks of 0.1 s or less are dropped.
        float flickTime = averageDelta.magnitude / (flickFriction * Time.deltaTime);
        flickTime = Mathf.Min(flickTime, maxFlickTime);
        if (flickTime > .1f)
        {
            StartCoroutine(FlickMove(flickTime, averageDelta));
        }
    }

    IEnumerator FlickMove(float flickTime, Vector2 delta)
    {
        float interpTime = 0;

        // Time does not advance while timeScale is 0, so a flick pauses instead of ending.
        while ((interpTime += Time.timeScale > 0 ? Time.deltaTime : 0f) < flickTime)
        {
            float percent = interpTime / flickTime;
            percent = UtilsMath.EaseOutCubic01(percent);
            // The per-frame delta eases from the averaged drag to zero, falling fastest at the
            // start.
            Vector2 moveDelta = Vector2.Lerp(delta, Vector2.zero, percent);
            MoveUsingDeltaVector(moveDelta);
            yield return null;
        }
    }

    void OnPinch(PinchInfo pInfo)
    {
        // Pinch checks IsAtTop rather than the depth test used by touches.
        if (!SingletonMonobehavior<StateMachineManager>.Instance.IsAtTop())
        {
            return;
        }

        // Magnitude 5 with pitchDampening 10 and percentZoomSpeed 0.1 changes _percentZoom by
        // -0.05.
        float diff = pInfo.magnitude;
        diff *= -1f;
        diff /= pitchDampening;
        _percentZoom += diff * percentZoomSpeed;
        SetRadiusPercentage();
    }

    void LateUpdate()
    {
    }

    void SetZoomDistancePercent(float diff)
    {
        if (SingletonMonobehavior<StateMachineManager>.Instance != null && !SingletonMonobehavior<StateMachineManager>.Instance.IsAtTop())
        {
            return;
        }

        // A diff of 0.01 becomes 0.1 before scaling by percentZoomSpeed.
        diff /= 0.1f;
        _percentZoom += diff * percentZoomSpeed;
        SetRadiusPercentage();
    }

    void SetRadiusPercentage()
    {
        // Clamping keeps currentRadius between the inner and outer zoom radii, and the camera is
        // then moved onto that sphere.
        _percentZoom = Mathf.Clamp01(_percentZoom);
        Vector3 closest = UtilsMath.ProjectOnToSphere(transform.position, center, currentRadius);
        transform.position = closest;
    }

    void MoveUsingDeltaVector(Vector2 dragDeltaPos)
    {
        //calculate right and up vector of camera based on camera transform right and up. just so math doesn't have to be changed.
        var right = transform.right * dragDeltaPos.x + transform.up * dragDeltaPos.y;

        // The offset lies in the camera's own right/up plane and is then pulled back onto the
        // sphere.
        Vector3 v = right + transform.position;
        Vector3 closest = UtilsMath.ProjectOnToSphere(v, center, currentRadius);

        // The cone test uses the outer zoom radius; a point inside either cone leaves the camera
        // where it was and skips re-arming the return timer.
        if (UtilsMath.PointInCone(_northPolePos, Vector3.down, poleConeRadius, radius + zoomRadAdjust, closest) ||
            UtilsMath.PointInCone(_southPolePos, Vector3.up, poleConeRadius, radius + zoomRadAdjust, closest))
        {
            return;   //hit the cone, dont do the rest.
        }
        else
        {
            Vector3 forward = (center - closest).normalized;
            // Right is rebuilt from world up, keeping the camera level with the horizon instead of
            // inheriting roll.
            right = Vector3.Cross(Vector3.up, forward);

            transform.rotation = Quaternion.LookRotation(forward, Vector3.Cross(forward, right));

            transform.position = closest;
        }



        PlayInertiaAgain();
    }

    void PlayInertiaAgain()
    {
        // Stopping the old timer means each interaction restarts the full wait.
        if (_inertiaRoutine != null)
        {
            StopCoroutine(_inertiaRoutine);
        }
        if (_reachedLastMovetoPoint)
        {
            _inertiaRoutine = StartCoroutine(HaveReachedLastMoveToPoints());
        }
    }

    IEnumerator HaveReachedLastMoveToPoints()
    {
        // After the wait the camera flies back with a speed-based duration.
        yield return new WaitForSeconds(moveToLastPointSeconds);
        _inertiaRoutine = null;
        if (_reachedLastMovetoPoint)
        {
            MoveCameraTo(_lastMoveToPoint);
        }
    }
}
