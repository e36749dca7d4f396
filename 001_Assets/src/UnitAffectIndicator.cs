/*
 * Plays a looping rise-and-fade effect on a display object while keeping this object turned toward
 * the battle camera. Enabling restores the display object's first captured local position and
 * restarts the coroutine. The coroutine fades in while rising, holds, fades out in place, then
 * snaps back and repeats.
 */
using UnityEngine;
using System.Collections;

public class UnitAffectIndicator : MonoBehaviour {
    public GameObject displayObject;
    private Vector3 originalPosition;
    private bool originalPositionCaptured = false;
    public float alphaFadeRate = 0.1f, runSpeed = 0.1f, runTime = 1.0f, sustainTime = 1.0f, delayTime = 1.0f;

    public void OnEnable()
    {
        // The position is captured only once, so re-enabling in the middle of a rise restores the
        // true start rather than a drifted position.
        if(!this.originalPositionCaptured)
        {
            this.originalPosition = this.displayObject.transform.localPosition;
            this.originalPositionCaptured = true;
        }
        this.Reset();
        StopAllCoroutines();
        StartCoroutine(displayEffect());
    }

    void Reset()
    {
        this.displayObject.transform.localPosition = this.originalPosition;
    }

    public void LateUpdate()
    {
        if(SingletonMonobehavior<BattleManager>.Exists)
        {
            CameraRailMovement battleCamera = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera();
            if(battleCamera != null)
            {
                Transform battleCameraTransform = battleCamera.GetCameraTransform();
                // Looking at a point one unit back along the camera's forward makes this object's
                // forward the reverse of the camera's, so it points back toward the camera.
                Vector3 lookTarget = (transform.position - battleCameraTransform.forward);
                transform.LookAt(lookTarget);
            }
        }
    }
    
    public void setAlpha(float alpha)
    {
        Color currentColor = displayObject.GetComponent<Renderer>().material.color;
        currentColor.a = alpha;
        displayObject.GetComponent<Renderer>().material.color = currentColor;
    }

    IEnumerator displayEffect()
    {
        while(true)
        {
            float localAlpha = 0;
            this.setAlpha(localAlpha);
            float localRunTime = 0;
            // fade in
            while(localRunTime < runTime)
            {
                // Alpha steps by alphaFadeRate each frame rather than each second, so a rate of
                // 0.1 reaches full alpha after about ten frames.
                if(localAlpha < 1)
                {
                    localAlpha += alphaFadeRate;
                    this.setAlpha(localAlpha);
                }
                // run
                this.displayObject.transform.position += (Vector3.up * this.runSpeed * Time.deltaTime);
                yield return null;
                localRunTime += Time.deltaTime;
            }
            // wait sustain time
            yield return new WaitForSeconds(sustainTime);
            // Fade-out starts from full alpha even if the fade-in loop ended before reaching 1.
            localAlpha = 1;
            float localDelayTime = 0;
            // fade out
            while(localDelayTime < delayTime)
            {
                if(localAlpha > 0)
                {
                    localAlpha -= alphaFadeRate;
                    this.setAlpha(localAlpha);
                }
                yield return null;
                localDelayTime += Time.deltaTime;
            }
            this.Reset();
        }
    }
    
}
