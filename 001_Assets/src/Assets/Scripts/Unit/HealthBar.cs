/*
 * A camera-facing health bar that shows one of several state objects chosen from a health fraction
 * and can flash a white overlay. SetupHealthBar must run first, because it caches the camera
 * transform that LateUpdate needs.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour {
    
    public GameObject[]		healthStates;
    public GameObject whiteBoard;
    private int				currStateIndex;
    [HideInInspector]
    private Transform camTrans;
    private int flashCounter;
    
    public void SetupHealthBar( Transform parentTrans, Vector3 unitOffset ) {
        var camera = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera();

        camTrans = camera.GetCameraTransform();
        transform.parent = parentTrans;
		transform.localPosition = unitOffset;
        currStateIndex = -1;

		// deactivate all possible states
		for ( int i = 0; i < healthStates.Length; i++ )
		{
			healthStates[i].SetActive( false );
		}

    }

    public void LateUpdate() {
        // Aiming at a point one unit away from the camera turns the bar to face the same way as
        // the camera.
        Vector3 targetPos = transform.position - camTrans.forward;
        transform.LookAt(targetPos);
        if(flashCounter > 0) {
            --flashCounter;
            // From 15, the overlay shows when the counter is 13, 9, 5 and 1, giving four blinks
            // before it ends hidden.
            whiteBoard.SetActive((flashCounter%4) == 1);
        }
    }

    public void Flash() {
        flashCounter = 15;
    }

    public void UpdateHealth( float healthPercentage )
	{
		healthPercentage = 1.0f - healthPercentage;
		// Health is inverted: with 4 states, 0.6 health gives floor(0.4*4) = 1. Zero health gives
		// an index equal to the length, so no state is shown.
		int stateIndex = Mathf.FloorToInt(healthPercentage * healthStates.Length);
		setFullHealthState(stateIndex);
	}

	private void setStateEnabled( int index, bool shouldBeActive )
	{
		// This also absorbs the initial index of -1.
		if( index < 0 || index >= healthStates.Length )
		{
			return;
		}
		healthStates[index].SetActive( shouldBeActive );
	}

	private void setFullHealthState( int stateIndex )
	{
		if ( stateIndex == currStateIndex )
		{
			return;
		}

		int lastState = currStateIndex;
		setStateEnabled( lastState, false );

		currStateIndex = stateIndex;
		setStateEnabled( currStateIndex, true );
	}

}
