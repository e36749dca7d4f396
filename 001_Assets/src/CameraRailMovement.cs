using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraRailMovement : InitializationBehavior, InputManager.Dragable {

    #region VARIABLES
    private const int ShakeIndexLimit = 6;
	public Transform camTrans;
	public CameraRailMovementData cameraData;
    [NotEditable] public float moveRailLength;              // The cumulative length of all rails used in the move interpolation
    [NotEditable] public float zoomRailLength;              // The cumulative length of all rails used in zoom interpolation

    public Vector3[] wayPoints;								// All points on the path (just defined in the inspector).
    public Quaternion[] lookPoints;							// The corresponding point that the camera should look towards
    public Vector3[] zoomPoints;                            // The points along the zoom path.

    private float movePercent = 0.0f;                                // Percentage along path for movement
    private float zoomPercent = 0.5f;                                // Percentage along path for zoom
    private float horizontalSpeed;                               // Camera horizontal speed
    private bool isAutoMoving;                            // To tell if the camera is automating its movements or not
    private Coroutine autoMoveCoroutine;                     // So we can stop the automated movement if need be
    private Coroutine autoZoomCoroutine;                         // So we can stop the automated movement if need be
    private bool autoMoveReenableInput;                          // Whether the running automove has to enable input again
    private System.Action autoMoveCallback;                      // Callback of the running automove
    private bool inputEnabled = false;                           // Tells us if this camera script has inputs enabled
    private Vector3 zoomTouchOrigin;                                // To store the original touch position for zooming
    private uint shakeTimer;                        // To see how often the camera subtly shakes
    private bool shakeTimerActive;                        // To see the state of the camera shake timer
    public delegate void AutoMoveFinished();
    #endregion

    #region INITIALIZATION
    void Awake() {
        // A nonzero length set in the inspector is kept; zero means it is computed from the
        // points.
        if (moveRailLength == 0) {
            moveRailLength = UtilsMath.PathLength(wayPoints);
        }
        if (zoomRailLength == 0) {
            zoomRailLength = UtilsMath.PathLength(zoomPoints);
        }
        if(wayPoints.Length == 0 || lookPoints.Length == 0 || zoomPoints.Length == 0) {
            Debug.LogError("Camera script has no points to iterpolate");
        }
    }

    public override void Initialize() {
        if (CommandController.Exists) {
            CommandController.Instance.RegisterAction(CommandId.BattleRestart, OnBattleRestart);
            CommandController.Instance.RegisterAction(CommandId.BattleStart, OnBattleStart);
            CommandController.Instance.RegisterAction(CommandId.BattleEnd, OnBattleEnd);
        }
    }

    public void enableInput() {
        // The guard keeps the pinch handler from being subscribed more than once.
        if(!inputEnabled) {
            inputEnabled = true;
            InputManager.Instance.takeDraggingFocus(this);
            IT_Gesture.onPinchE += pinch;
        }
    }

    public void disableInput() {
        if(inputEnabled) {
            inputEnabled = false;
            // Checked here because this also runs from OnDestroy.
            if(InputManager.Instance != null) {
                InputManager.Instance.releaseDraggingFocus(this);
            }
            IT_Gesture.onPinchE -= pinch;
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if (CommandController.Exists) {
            CommandController.Instance.UnregisterAction(CommandId.BattleRestart, OnBattleRestart);
            CommandController.Instance.UnregisterAction(CommandId.BattleStart, OnBattleStart);
            CommandController.Instance.UnregisterAction(CommandId.BattleEnd, OnBattleEnd);
        }
        disableInput();
    }
    #endregion INITIALIZATION

    #region GENERIC
    void OnDrawGizmos() {
        if (wayPoints == null) return;
        iTween.DrawLine(wayPoints, Color.blue);
        if (zoomPoints != null) {
            Vector3[] t = new Vector3[zoomPoints.Length];
            // Draws the zoom path offset from every waypoint.
            foreach (var value in wayPoints) {
                for (int i = 0; i < t.Length; i++) {
                    t[i] = zoomPoints[i] + value;
                }
                iTween.DrawLine(t, Color.cyan);
            }
        }
    }

    void LateUpdate() {
        moveToPercent();
    }

    public void OnBattleRestart(Command cmd) {
        // Same values as the field initializers: start of the move rail, middle of the zoom rail.
        movePercent = 0.0f;
        zoomPercent = 0.5f;
    }

    public void OnBattleEnd(Command cmd) {
        InputManager.Instance.releaseDraggingFocus(this);
        InputManager.Instance.Reset();
    }

    public void OnBattleStart(Command cmd) {
    }

    void autoZoom(float targetPercent) {
		// Calculate the zoom progress
        float remaining = zoomPercent - targetPercent;
        // The speed sign points toward the target, so zoomTime is always the distance divided by
        // autoZoomPercSpeed. From 0.2 to 0.8 at speed 0.5, that gives 1.2 seconds.
        float speed = remaining < 0 ? cameraData.autoZoomPercSpeed : -cameraData.autoZoomPercSpeed;
        float zoomTime = -remaining / speed;
        // Already at the target: no coroutine is started.
        if (Mathf.Approximately(zoomTime, 0.0f)) return;
        autoZoomCoroutine = StartCoroutine(zoomOverTime(zoomTime, speed)); // Start the coroutine so we can stop it mid way if necessary
    }

    void instantZoom(float targetPercent, float time) {
		// Calculate the zoom progress
        float remaining = zoomPercent - targetPercent;
        // Signed rate that covers the gap in the given time. From 0 to 0.5 over 2 seconds, that is
        // 0.25 per second; time must be nonzero.
        float speed = -remaining / time;
        autoZoomCoroutine = StartCoroutine(zoomOverTime(time, speed)); // Start the coroutine so we can stop it mid way if necessary
    }
    
    public Transform GetCameraTransform() { return camTrans; }

    #region USER INPUT
    void pinch(PinchInfo pinchInfo) {
		float mag = pinchInfo.magnitude;
        // For some reason taking the opposite angle always gives better results
        mag *= -1;
        mag/=cameraData.pitchDampening;
        zoom(mag);
    }

    void panMouseScrollCamera(float dist) {
        // Dividing by 0.1 scales the scroll distance by 10.
        dist /= 0.1f;
        zoom(dist);
    }
    #endregion


    #region IT INPUT
    public void OnDraggingStart(DragInfo dragInfo) { }

    public void OnDragging(DragInfo dragInfo) {
        // This also ends any running auto move or zoom coroutine, without the input re-enable and
        // callback that panOverTime runs at its end.
        StopAllCoroutines();
        var pos = dragInfo.delta;
        // Drag delta as a fraction of screen width, negated so the drag direction maps to the
        // opposite rail direction.
        this.horizontalSpeed = -pos.x / Screen.width;
        panCameraByDrag(this.horizontalSpeed);
    }

    public void OnDraggingEnd(DragInfo dragInfo) {
        if (!dragInfo.isFlick) return;
		StopAllCoroutines();
        // Restrict flick velocity
        var flickForce = Mathf.Min(Mathf.Abs(this.horizontalSpeed), cameraData.maxFlickVelocity * Time.deltaTime);
        StartCoroutine(smoothDecayFlick(flickForce / cameraData.flickFriction));
    }
    #endregion

    IEnumerator smoothDecayFlick(float initialForce) {
        // initialForce is used as a duration. While timeScale is 0, deltaTime is 0, so the loop
        // waits without panning.
        for (float elapsed = 0; elapsed < initialForce; elapsed += Time.deltaTime) {
            if (Time.timeScale > 0) {
                float ease = UtilsMath.EaseOutCubic01(elapsed / initialForce);
                float decayed = Mathf.Lerp(horizontalSpeed, 0, ease);
                panCameraByDrag(decayed);
            }
            yield return null;
        }
    }

    IEnumerator frictionDecayFlick(float initialForEnd) {
        // Use TimeScale instead of Time.DeltaTime because otherwise the time used in calculations against 0 can be an infinitessimaly small number
        for (float elapsed = 0; elapsed < initialForEnd; elapsed += Time.deltaTime) { 
            if (Time.timeScale > 0) {
                float ease = UtilsMath.EaseOutCubic01(elapsed / initialForEnd);
                float decayed = Mathf.Lerp(horizontalSpeed, 0, ease);
                panCameraByDrag(decayed);
            }
            yield return null;
        }
    }
    
    #region HELPER FUNCTIONS
    // Translate horizontal magnitude into progress along path (as a percentage) / panning
    void panCameraByDrag(float magnitude) {
        // We're translating magnitude from 0 - 1 into progress along the path. So we must take the distance along the path and multiply it by the magnitude to
        // fix this translation problem.
        float increment = Time.deltaTime * cameraData.moveSpeed * magnitude;
        float dist = movePercent * moveRailLength;
        float temp = dist + increment;

        // If the user attempts to pan outside the rail, then we adjust the speed of the pan based on how near the wall they are.
        // The net effect is that they can keeping pulling past the wall but they will start slowing down and perform a barely pressed edge pan
        if (increment < 0) {
            if (temp < cameraData.softWallThickness) {
                increment = Mathf.Clamp(increment, -cameraData.softWallThickness, cameraData.softWallThickness);
                increment *= 0.5f;
                temp = dist + increment;
            }
        } else {
            float lastSoftWallPos = moveRailLength - cameraData.softWallThickness;
            if (temp > lastSoftWallPos) {
                increment = Mathf.Clamp(increment, -cameraData.softWallThickness, cameraData.softWallThickness);
                increment *= 0.5f;
                temp = dist + increment;
            }
        }

        dist = temp;
        // movePercent is written only when the new distance is above zero, so a pan that reaches
        // or passes the rail start leaves it unchanged.
        if(dist > 0) {
            movePercent = Mathf.Clamp01(dist / moveRailLength);

            // If the camera has reached the end of its zooming journey, try to zoom out
            if (zoomPercent > 1) {
                zoomPercent -= Mathf.Abs(magnitude);
            }
        }

    }
    #endregion

    public void SetPreBattlePositionAndZoom() {
        movePercent = cameraData.initialCameraPercentOnRail;
        zoomPercent = 0.0f;
    }

    public void PanFullSceneOverTime(bool startLeft = true) {
        if (startLeft) {
            AutoMoveToPercentOverTime(0, cameraData.panTime);
        } else {
            AutoMoveToPercentOverTime(1, cameraData.panTime);
        }
        instantZoom(0.5f, cameraData.zoomTime);
    }
    #region TRANSLATION FUNCTIONS
    
    // We want to apply any kind of translation to the railLength BEFORE we do anymore calculations
    // For example, we want to Lerp between the points we select
    void zoom(float magnitude) {
        float increment = cameraData.zoomSpeed * magnitude;
        float dist = zoomPercent * zoomRailLength;
        float temp = dist + increment;
        // This value is clipped -> because we can only zoom so much and no more before reaching the end of the rail
        zoomPercent = Mathf.Clamp(temp / zoomRailLength, 0, cameraData.maxZoomPercent);
        // Once the player zooms back out, reset the stored touch position
        if (zoomPercent < 1 && zoomTouchOrigin != Vector3.zero) zoomTouchOrigin = Vector3.zero;
    }
    #endregion

    // Where should the camera be facing?
    // Where is the camera localised on the movement rail?
    // Where is the camera localised on the zoom rail?
    void moveToPercent() {
        // Position and rotation are rebuilt from the percentages every frame, so those fields are
        // the camera's only state.
        movePercent = Mathf.Clamp01(movePercent);

        transform.position = GetPointOnPath(movePercent, wayPoints);
        transform.rotation = GetOrientationOnPath(movePercent, lookPoints);

        // zoom() lets zoomPercent exceed 1 up to maxZoomPercent; the part above 1 is the Lerp
        // factor toward the ground point, so 1.3 moves 30% of the way.
        if (zoomPercent > 1) { // We are now zooming ATTACK mode
            // To keep the zoom rail moving with the camera, like a scaffold
            transform.position += zoomPoints[zoomPoints.Length - 1];

            // We may lose our original touch position, because we automatically zoom, so once we lose it, assign it once again, to prevent the camera from panning
            // despite being locked to its movement rail
            if (zoomTouchOrigin == Vector3.zero) {
                for (int i = 0; i < Input.touchCount; i++) {
                    var touchPos = Input.GetTouch(i).position;
                    zoomTouchOrigin += new Vector3(touchPos.x, touchPos.y, 0.0f);
                }
                zoomTouchOrigin /= Input.touchCount;
            }

            // Now find out where the screen is looking
            Ray ray = camTrans.GetComponent<Camera>().ScreenPointToRay(zoomTouchOrigin);
            Vector3 hitPos;
            UtilsMath.RayPlaneIntersection(out hitPos, ray, Vector3.up, Vector3.zero);

            // Find the closest rail point to that point - the railid is not necessary
            Vector3 pointOut;
            int railId = RailManager.Instance.ClosestRailIdToPoint(hitPos, out pointOut);
            if (railId != -1) {
                // Lerping the camera towards the ground, looking at a point 
                transform.position = Vector3.Lerp(transform.position, pointOut, zoomPercent - 1);
            }
        } else { // We are now zooming OBSERVING mode
            transform.position += GetZoomPointOnPath(zoomPoints);
            transform.rotation = GetEulerZoomAdjustment(transform.rotation.eulerAngles, zoomPercent);
        }
    }

    // Used when zoom percent is algoed (not dragged) -> because its pitch may get out of whack
    public Quaternion GetEulerZoomAdjustment(Vector3 euler, float zoomPercent) {
        // Adds a pitch offset lerped between the two zoom-end adjustments.
        float yAngAdj = Mathf.Lerp(cameraData.zoom0XAngleAdjust, cameraData.zoom1XAngleAdjust, zoomPercent);
        euler.x += yAngAdj;
        return Quaternion.Euler(euler);
    }

    // The zoomPoints array doesn't have a lot of points, they're just a couple of keypoints that the camera eases between
    public Vector3 GetZoomPointOnPath(Vector3[] path) {
        int index = FloorToIndex(zoomPercent, path.Length);
        if (shakeTimerActive) { // Shaker timer ticking
            // This advances zoomPercent as a side effect. The step shrinks from 0.075 at index 0
            // to 0.001 at index 6; index 3 gives about 0.038 per call.
            zoomPercent += Mathf.Lerp(0.075f, 0.001f, index / (float)ShakeIndexLimit);
            index = FloorToIndex(zoomPercent, path.Length);
            // The shake ends once the zoom index reaches ShakeIndexLimit.
            if (index >= ShakeIndexLimit) { // Shake Timer is no more
                shakeTimer = 0;
                shakeTimerActive = false;
            }
        }
        if (index >= path.Length - 1) {
            return path[index];
        }

        float remainder = LerpValue01(zoomPercent, index, path.Length);
        int nextIndex = index + 1;
        return Vector3.Slerp(path[index], path[nextIndex], remainder);
    }

	public Vector3 GetPointOnPath(float percent, Vector3[] path) {
        int index = FloorToIndex(percent, path.Length);
        if (index >= path.Length - 1) {
            return path[index];
        }

        float remainder = LerpValue01(percent, index, path.Length);
        int nextIndex = index + 1;

        return Vector3.Slerp(path[index], path[nextIndex], remainder);
    }
    
    public Quaternion GetOrientationOnPath(float percent, Quaternion[] path) {
        int index = FloorToIndex(percent, path.Length);
        if (index == path.Length - 1) {
            return path[index];
        }

        float remainder = LerpValue01(percent, index, path.Length);
        int nextIndex = index + 1;
        Quaternion rot = Quaternion.Slerp(path[index], path[nextIndex], remainder);
        rot.eulerAngles = new Vector3(rot.eulerAngles.x, rot.eulerAngles.y, rot.eulerAngles.z);
        return rot;
    }

    public void JumpToCameraMovePercent(float camPercent) {
        StopAllCoroutines();
        // This will take effect immediately
        movePercent = camPercent;
    }

    #region AUTOMATED MOVEMENT
    public void AutoMoveToPercent(float camPercent, System.Action OnCameraMoveComplete = null, bool disableAllInput = false) {
        // Read before StopAllCoroutines so that an interrupted auto move's pending input re-enable
        // carries over to the new move instead of being lost.
        bool reenableInput = disableAllInput || autoMoveReenableInput;
		StopAllCoroutines(); //It's ok to do this here because we do not stop the automated moves elsewhere
        if (disableAllInput) {
            // Disable Input while automoving
            disableInput();
        }
        // We want to base this movement speed on the distance we have to move to fix this speed bug problem
        float greatCircleDist = camPercent * moveRailLength;
        float currentCircleDist = movePercent * moveRailLength;
        float dist = Mathf.Abs(greatCircleDist - currentCircleDist);
        // Duration scales with world distance, capped at autoMoveMaxTime. On a 100 unit rail, 0.2
        // to 0.7 is 50 units, which at speed 25 takes 2 seconds.
        float time = Mathf.Min(dist / cameraData.autoMoveSpeed, cameraData.autoMoveMaxTime);
        autoMoveCoroutine = StartCoroutine(panOverTime(time, camPercent, OnCameraMoveComplete, reenableInput));
    }
    #endregion

	public void AutoMoveToPercentOverTime(float camPercent, float time, System.Action OnCameraMoveComplete = null) {
        // Same carry-over as AutoMoveToPercent, so an interrupted move's pending input re-enable
        // is not dropped.
        bool reenableInput = autoMoveReenableInput;
        StopAllCoroutines(); // It's ok to do this here because we do not stop the automated moves elsewhere
        autoMoveCoroutine = StartCoroutine(panOverTime(time, camPercent, OnCameraMoveComplete, reenableInput));
    }

    public void ShakeCamera(float duration) {
        StartCoroutine(shakeCameraOverTime(duration));
    }

    IEnumerator shakeCameraOverTime(float duration) {
        while (duration > 0) {
            camTrans.localPosition = UnityEngine.Random.insideUnitSphere * cameraData.cameraShakeIntensity;
            // The falloff sets the drain rate. A duration of 1 with falloff 2 shakes for about
            // half a second.
            duration -= Time.deltaTime * cameraData.cameraShakeFalloff;
            yield return null;
        }
        // The shake assumes the camera's resting local offset is zero.
        camTrans.localPosition = Vector3.zero;
    }
    #endregion

    #region INTERPOLATION HELPER FUNCTIONS

    // Gets index from 0% - 100% progress value
    int FloorToIndex(float progress, int arrayLength) {
        // Maps progress 0..1 onto a keypoint index. For 5 points, 0.6 * 4 = 2.4 floors to 2, and
        // 1.0 gives 4, the last index, which is why callers return that point directly.
        int indx = Mathf.FloorToInt(progress * (arrayLength - 1));
        return indx;
    }

    // Returns the percentage difference of the progress value between a two indexes on an array
    float LerpValue01(float progress, int indx0, int arrayLength) {
        // Step between keypoints as a fraction of progress. For 5 points the step is 0.25, so
        // progress 0.6 with index 2 gives (0.6 - 0.5) / 0.25 = 0.4. Callers reach this only when
        // index is below the last point, so arrayLength is at least 2 here.
        float clampedArrayLength = 1f / (arrayLength - 1);
        var min = indx0 * clampedArrayLength;
        return (progress - min) / clampedArrayLength;
    }
    #endregion
    #region AUTOMOVE COROUTINES
    IEnumerator zoomOverTime(float time, float speed) {
        // Runs at least one frame. The clamp to 0..1 means an auto zoom never enters attack mode.
        do {
            zoomPercent += speed * Time.deltaTime;
            zoomPercent = Mathf.Clamp01(zoomPercent);
            yield return null;
            time -= Time.deltaTime;
        } while (time > 0);
    }

	// This translates the percent progress along the rail into progress along the motion profile between keypoints
    IEnumerator panOverTime(float time, float finalPercent, System.Action OnCameraMoveComplete = null, bool reenableInput = false) {
        isAutoMoving = true;
        autoMoveReenableInput = reenableInput;
        autoMoveCallback = OnCameraMoveComplete;
        float startPercent = movePercent;
        float elapsed = 0.0f;
        while (elapsed < time) {
            float progress = elapsed / time;
            // SmoothStep eases the start and end of the move along the rail.
            movePercent = Mathf.Lerp(startPercent, finalPercent, Mathf.SmoothStep(0.0f, 1.0f, progress));
            elapsed += Time.deltaTime;
            if (!isAutoMoving) break;
            yield return null;
        }

        // Cleared before the callback runs, so a later StopAutoMove neither re-enables input nor
        // invokes the callback a second time.
        autoMoveReenableInput = false;
        autoMoveCallback = null;
        // Enable input again after automove
        if (reenableInput) enableInput();
        // When the move was cut short, a small leftover pan eases out over 0.2 seconds.
        if (!isAutoMoving) {
            horizontalSpeed = -0.025f;
            StartCoroutine(smoothDecayFlick(0.2f));
        }
        // Invoke the given callback if it is not null
        if (OnCameraMoveComplete != null) {
            OnCameraMoveComplete();
        }
    }
    #endregion

	/// <summary>
	/// Same keypoint interpolation as GetPointOnPath, over float values.
	/// </summary>
	public float GetPercentOnPath(float percent, float[] path) {
        int index = FloorToIndex(percent, path.Length);
        // If this is the last zoom point, use the keypoint value as the progress along the motion profile
        if (index >= path.Length - 1) {
            return path[index];
		}

		float remainder = LerpValue01(percent, index, path.Length);
        int nextIndex = index + 1;

        return Mathf.Lerp(path[index], path[nextIndex], remainder);
    }

    public void StopAutoMove() {
        if (autoZoomCoroutine != null) {
            StopCoroutine(autoZoomCoroutine);
        }
        if (autoMoveCoroutine != null) {
            StopCoroutine(autoMoveCoroutine);
            if (autoMoveReenableInput) enableInput();
            autoMoveReenableInput = false;
            if (autoMoveCallback != null) {
                // The field is cleared before invoking, so a callback that calls StopAutoMove or
                // starts another move cannot run twice.
                System.Action callback = autoMoveCallback;
                autoMoveCallback = null;
                callback();
            }
        }
        isAutoMoving = false;
    }
}
