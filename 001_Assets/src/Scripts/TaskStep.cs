using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of a chain of asynchronous tasks: its function starts the work and, when the work has answered,
/// calls notifyTaskDone to go on with the next step or notifyQuit to stop the chain.
/// </summary>
public class TaskStep
{
    public readonly object obj;

    private readonly Func<TaskStep, object> function;
    private bool done;
    private bool quit;

    public TaskStep(object obj, Func<TaskStep, object> function)
    {
        this.obj = obj;
        this.function = function;
    }

    public TaskStep(Func<TaskStep, object> function) : this(null, function)
    {
    }

    public void notifyTaskDone()
    {
        done = true;
    }

    public void notifyQuit()
    {
        quit = true;
    }

    /// <summary>
    /// Runs the steps one after the other on the given behaviour; calls done when all are done. A step that quits has
    /// reported its error and stops the chain; fail is called when a step's function throws.
    /// </summary>
    public static void ExecuteList(MonoBehaviour runner, List<TaskStep> steps, Action done, Action fail)
    {
        runner.StartCoroutine(Execute(steps, done, fail));
    }

    private static IEnumerator Execute(List<TaskStep> steps, Action done, Action fail)
    {
        foreach (TaskStep step in steps)
        {
            try
            {
                step.function(step);
            }
            catch (Exception)
            {
                if (fail != null)
                    fail();
                yield break;
            }
            while (!step.done && !step.quit)
                yield return null;
            if (step.quit)
                yield break;
        }
        if (done != null)
            done();
    }
}
