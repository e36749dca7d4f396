/*
 * Tutorial step that waits until CommandController runs a command of commandType, then advances,
 * optionally after waitBufferTime seconds. The handler is registered on entry and unregistered
 * both on exit and on destroy, so it is removed however the step ends.
 */
using System;
using UnityEngine;

public class TutorialStateWaitForCommand : TutorialState
{
    public CommandId commandType;
    public float waitBufferTime;

    protected void OnDestroy()
    {
        if (SingletonMonobehavior<CommandController>.Exists)
        {
            SingletonMonobehavior<CommandController>.Instance.UnregisterAction(commandType, WaitForCommandExecute);
        }
    }

    public override void OnEnterState()
    {
        if (SingletonMonobehavior<CommandController>.Exists)
        {
            SingletonMonobehavior<CommandController>.Instance.RegisterAction(commandType, WaitForCommandExecute);
        }
    }

    public override void OnExitState()
    {
        if (SingletonMonobehavior<CommandController>.Exists)
        {
            SingletonMonobehavior<CommandController>.Instance.UnregisterAction(commandType, WaitForCommandExecute);
        }
    }

    private void WaitForCommandExecute(Command _)
    {
        // A zero or negative buffer advances within the same call. Otherwise MoveToNextState runs
        // later through InvokeAsCoroutine.
        if (waitBufferTime <= 0f)
        {
            MoveToNextState();
        }
        else
        {
            System.Action coroutine = MoveToNextState;
            this.InvokeAsCoroutine(coroutine, waitBufferTime);
        }
    }
}
