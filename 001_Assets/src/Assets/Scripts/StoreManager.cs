/*
 * Drives the store through a set of screens. Assigning CurrentStoreState adds the previous state
 * to a history list, stores the new one and starts a coroutine that runs the matching Do routine.
 * While that routine runs, a flag marks a transition in progress, and any change requested
 * meanwhile is logged as an error and dropped. Assigning the state already held is refused with a
 * warning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class StoreManager : SingletonMonobehavior<StoreManager>
{
    public enum eStoreState
    {
        eDisabled,
        eEnabled,
        eLoaded,
        eGoldPack,
        eUnits,
        eSaviors,
        eCount
    }

    /// <summary>
    /// Starts as eDisabled, the enum's zero value, so assigning eDisabled first is refused as a
    /// same-state change.
    /// </summary>
    eStoreState mCurrentStoreState;
    public eStoreState CurrentStoreState
    {
        get { return mCurrentStoreState; }
        set
        {
            SetCurrentStoreState( value );
        }
    }

    BetterList<eStoreState> mStoreStateHistory = new BetterList<eStoreState>();

    bool mTransitionInProgress = false;

    public bool IsStoreFinishedLoading()
    {
        // Relies on declaration order: eLoaded and every state after it count as loaded, while
        // eDisabled and eEnabled do not.
        return mCurrentStoreState >= eStoreState.eLoaded;
    }

	void Start () 
    {
        // Seeds the history with the starting state, so the first change appends eDisabled a
        // second time.
        mStoreStateHistory.Add( eStoreState.eDisabled );
	}

    void TransitionStoreState( eStoreState state )
    {
        if( mTransitionInProgress )
        {
            Debug.LogError( "Can not handle concurrent transitions." );
            return;
        }

        StartCoroutine( TransitionStoreStateBackend( state ) );
    }

    void SetCurrentStoreState( eStoreState state )
    {
        // it's the same state
        if( mCurrentStoreState == state )
        {
            Debug.LogWarning( "Setting Current Store State to same state is not yet supported." );
            return;
        }

        // A refused change leaves both the current state and the history untouched.
        if( mTransitionInProgress )
        {
            Debug.LogError( "Can not handle concurrent transitions." );
            return;
        }

        mStoreStateHistory.Add( mCurrentStoreState );

        mCurrentStoreState = state;

        TransitionStoreState( state );
    }
    
	/// <summary>
	/// StartCoroutine runs this body up to its first yield, so the flag is set before
	/// TransitionStoreState returns. Each Do routine yields one frame, so a second assignment in
	/// the same frame is refused.
	/// </summary>
	IEnumerator TransitionStoreStateBackend( eStoreState state )
    {
        mTransitionInProgress = true;

        switch( state )
        {
            case eStoreState.eDisabled:
                yield return StartCoroutine( DoStoreDisabled() );
                break;
            case eStoreState.eEnabled:
                yield return StartCoroutine( DoStoreMainMenu() );
                break;

            case eStoreState.eLoaded:
                yield return StartCoroutine( DoStoreAnimateCirclesToCenter() );
                break;

            case eStoreState.eGoldPack:
                yield return StartCoroutine( DoStoreGoldPack() );
                break;

            case eStoreState.eUnits:
                yield return StartCoroutine( DoStoreUnits() );
                break;

            case eStoreState.eSaviors:
                yield return StartCoroutine( DoStoreUnits() );
                break;
        }

        mTransitionInProgress = false;
    }

	IEnumerator DoStoreMainMenu()
    {
        yield return null;
    }

    IEnumerator DoStoreAnimateCirclesToCenter()
    {
        yield return null;
    }

    IEnumerator DoStoreGoldPack()
    {
        yield return null;
    }

    IEnumerator DoStoreUnits()
    {
        yield return null;
    }

    IEnumerator DoStoreGoldPackToMainMenu()
    {
        yield return null;
    }

    IEnumerator DoStoreUnitsToMainMenu()
    {
        yield return null;
    }
    IEnumerator DoStoreSaviorsToMainMenu()
    {
        yield return null;
    }

    IEnumerator DoStoreDisabled()
    {
        yield return null;
    }
}
