/*
 * Tutorial step that advances to the next state secondsToWait seconds after entry, through
 * InvokeAsCoroutine.
 */
using System;
using UnityEngine;

public class TutorialStateWaitForSeconds : TutorialState
{
    public float secondsToWait;

    public override void OnEnterState()
    {
        base.OnEnterState();
        
        System.Action coroutine = OnWaitFinished;
        this.InvokeAsCoroutine(coroutine, secondsToWait);
    }

    private void OnWaitFinished()
    {
        MoveToNextState();
    }
}
