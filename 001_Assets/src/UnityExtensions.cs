/*
 * Extension methods that call an action from a MonoBehaviour's coroutine after a delay, once or
 * repeatedly, in scaled game time or unscaled real time. Each public method starts a private
 * enumerator and returns its Coroutine, so callers can stop it with StopCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public static class UnityExtensions {
    public static Coroutine InvokeAsCoroutine(this MonoBehaviour go, Action method, float time) {
        return go.StartCoroutine(InvokeAsEnumerator(method, time));
    }

    public static Coroutine InvokeAsCoroutineRealtime(this MonoBehaviour go, Action method, float time) {
        return go.StartCoroutine(InvokeAsRealtimeEnumerator(method, time));
    }

    public static Coroutine InvokeRepeatingAsCoroutine(this MonoBehaviour go, Action method, float time, float repeatRate) {
        return go.StartCoroutine(InvokeRepeatingAsEnumerator(method, time, repeatRate));
    }

    public static Coroutine InvokeRepeatingAsRealtimeCoroutine(this MonoBehaviour go, Action method, float time, float repeatRate) {
        return go.StartCoroutine(InvokeRepeatingAsRealtimeEnumerator(method, time, repeatRate));
    }

    private static IEnumerator InvokeAsEnumerator(Action method, float time) {
        yield return new WaitForSeconds(time);
        method();
    }

    private static IEnumerator InvokeAsRealtimeEnumerator(Action method, float time) {
        float elapsed = 0.0f;
        // Summing unscaled frame deltas makes the wait ignore Time.timeScale, even a timeScale of
        // zero.
        while (elapsed < time) {
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        method();
    }

    private static IEnumerator InvokeRepeatingAsEnumerator(Action method, float time, float repeatRate) {
        // A zero or negative delay calls the method in the same frame the coroutine starts.
        if (time > 0.0f) {
            yield return new WaitForSeconds(time);
        }
        method();
        yield return null;
        // A rate that is zero, negative or at least float.MaxValue leaves only the single first
        // call.
        if (repeatRate > 0.0f && repeatRate < float.MaxValue) {
            ulong updateUs = 0;
            // Integer microseconds let several calls fire in one long frame. Example: rate 0.5
            // gives 500000; a 1.2 s frame makes updateUs 1200000, which fires at 500000 and
            // 1000000 and leaves repeatUs at 1500000.
            ulong repeatTestUs = (ulong)(repeatRate * 1000000.0f);
            ulong repeatUs = repeatTestUs;
            do {
                updateUs += (ulong)(Time.deltaTime * 1000000.0f);
                while (repeatUs < updateUs) {
                    method();
                    repeatUs += repeatTestUs;
                }

                yield return null;
            } while (true);
        }
    }

    private static IEnumerator InvokeRepeatingAsRealtimeEnumerator(Action method, float time, float repeatRate) {
        float elapsed = 0.0f;
        while (elapsed < time) {
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        method();
        yield return null;
        if (repeatRate > 0.0f && repeatRate < float.MaxValue) {
            ulong updateUs = 0;
            ulong repeatTestUs = (ulong)(repeatRate * 1000000.0f);
            ulong repeatUs = repeatTestUs;
            do {
                // Unscaled delta keeps the repeats running while timeScale is zero.
                updateUs += (ulong)(Time.unscaledDeltaTime * 1000000.0f);
                while (repeatUs < updateUs) {
                    method();
                    repeatUs += repeatTestUs;
                }

                yield return null;
            } while (true);
        }
    }
}
