/*
 * Shows and hides one UI screen that is loaded from a resource path and instantiated under this
 * object, then either kept for reuse or destroyed on exit. Enter spawns or reactivates the
 * instance, and Exit deactivates or destroys it. Each acts at once or through a coroutine that
 * waits for the tweens and an optional Animation. Group-1 tweeners act as entry motion and group-2
 * tweeners as exit motion; other groups are left alone. The two wait flags are shared by the
 * coroutines and the finish callbacks, and IsTweening lets StateMachineManager refuse new
 * transitions while one runs.
 */
using System.Collections;
using UnityEngine;

public class State : MonoBehaviour
{
    /// <summary>
    /// When true, Exit only deactivates the instance even if the caller passes Hibernate as false,
    /// so the next Enter reuses it.
    /// </summary>
    public bool hibernateOnExit = false;
    public StateMotionData uiMotionParams;

	[ResourcePath]
	public string prefabToSpawn;

    public bool Overlay = false;

    /// <summary>
    /// Null before the first spawn, after ClearState, or when loading failed; Enter checks it to
    /// choose between reusing and spawning.
    /// </summary>
    GameObject spawnedInstance;
    public string StateName
    {
        get { return gameObject.name; }
    }
    public GameObject SpawnInstance
    {
        get { return spawnedInstance; }
    }

    bool shouldWaitForTween;
    public bool IsTweening
    {
        get
        {
            return shouldWaitForTween;
        }
    }

    /// <summary>
    /// Set while a started Animation is playing. Co_Enter and Co_Exit loop until this and
    /// shouldWaitForTween are both false.
    /// </summary>
    bool waitingForTransition;

    public void OnEnable()
    {
        // Deactivating this object stops its coroutines, so the flags are cleared here; otherwise
        // IsTweening could stay true and StateMachineManager would keep refusing EnterState and
        // Pop.
        waitingForTransition = false;
        shouldWaitForTween = false;
    }

    public void OnDisable()
    {
        waitingForTransition = false;
        shouldWaitForTween = false;
    }

    public void OnDestroy()
    {
        if (spawnedInstance != null)
        {
			UIWidget[] childWidgets = spawnedInstance.GetComponentsInChildren<UIWidget>();
            UIWidget[] widgets = spawnedInstance.GetComponents<UIWidget>();
			for (int i = 0; i < childWidgets.Length; i++)
			{
				DestroyImmediate(childWidgets[i]);
				childWidgets[i] = null;
			}
            for (int i = 0; i < widgets.Length; i++)
            {
                DestroyImmediate(widgets[i]);
                widgets[i] = null;
            }
        }
        spawnedInstance = null;
    }

    /// <summary>
    /// With no prefab path it only runs onComplete. With an existing instance it reactivates it
    /// without OnCreate or waiting. Otherwise it spawns the prefab, calls OnCreate and shows it at
    /// once or via Co_Enter. A non-null result reaches OnStateResult after OnEnter.
    /// </summary>
    public void Enter(object contextData, bool dontTween=false, System.Action onComplete=null, object result=null)
    {
        if (!string.IsNullOrEmpty(prefabToSpawn))
        {
            if (spawnedInstance != null)
            {
                spawnedInstance.SetActive(true);
                // On the reuse path, group-2 tweens run backwards and group-1 tweens are disabled;
                // dontTween and contextData are not consulted.
                UITweener[] tweeners = spawnedInstance.GetComponentsInChildren<UITweener>(true);
                foreach (UITweener tween in tweeners)
                {
                    if(tween.tweenGroup > 0 && tween.tweenGroup < 3)
                    {
                        tween.enabled = (tween.tweenGroup == 2);
                        if (tween.enabled)
                        {
                            tween.ignoreTimeScale = true;
                            tween.PlayReverse();
                        }
                    }
                }
                UIScreen screen = spawnedInstance.GetComponent<UIScreen>();
                if (screen != null)
                {
                    screen.OnEnter();
                    if (result != null)
                    {
                        screen.OnStateResult(result);
                    }
                }
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            SpawnStatePrefab();
            // Loading failed, so no screen is entered, but the caller is still released through
            // onComplete.
            if (spawnedInstance == null)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            spawnedInstance.SetActive(true);
            UIScreen spawnedScreen = spawnedInstance.GetComponent<UIScreen>();
            if (spawnedScreen != null)
            {
                // The match is on the exact type, so a subclass of DialogScreen.Context leaves the
                // flag unchanged; it is set before OnCreate runs.
                if (contextData != null && contextData.GetType() == typeof(DialogScreen.Context))
                {
                    spawnedScreen.allowBackButtonPressed = (contextData as DialogScreen.Context).IsCancellable;
                }
                spawnedScreen.OnCreate(contextData);

            }
            // Either flag skips the coroutine, and OnEnter, OnStateResult and onComplete then all
            // run before Enter returns.
            if (dontTween || uiMotionParams.dontTween)
            {
                if (spawnedScreen != null)
                    spawnedScreen.OnEnter();
                if (result != null && spawnedScreen != null)
                {
                    spawnedScreen.OnStateResult(result);
                }
                if (onComplete != null)
                {
                    onComplete();
                }
            }
            else
            {
                StartCoroutine(Co_Enter(onComplete, result));
            }
        }
        else
        {
            if(onComplete != null)
            {
                onComplete();
            }
        }
    }

    /// <summary>
    /// Blocks UI input unless allowInput, restarts the group-1 tweens, plays the Animation forward
    /// and waits for both. It then restores input and calls OnEnter, OnStateResult with the second
    /// argument, and onComplete.
    /// </summary>
    IEnumerator Co_Enter(System.Action onComplete, object contextData)
    {
        // Because of this one-frame delay, OnEnter and onComplete on this path run at least one
        // frame after Enter returns.
        yield return null;

        if (StateMachineManager.uiCamera != null && !uiMotionParams.allowInput)
        {
            StateMachineManager.uiCamera.enabled = false;
        }

        UITweener[] tweeners = null;
        UITweener tween = null;
        if (spawnedInstance != null)
        {
            tweeners = spawnedInstance.GetComponentsInChildren<UITweener>(true);
        }
        tween = null;
        if (tweeners != null)
        {
            foreach(UITweener t in tweeners)
            {
                if(t.tweenGroup > 0 && t.tweenGroup < 3)
                {
                    t.enabled = (t.tweenGroup == 1);
                    if (t.enabled)
                    {
                        // Only the last enabled group-1 tweener in child order is tracked. With
                        // entry tweens of 0.2 s and 0.5 s, the wait ends when whichever comes
                        // later in the hierarchy finishes.
                        tween = t;
                        t.ignoreTimeScale = true;
                        t.ResetToBeginning();
                    }

                }
            }
        }

        if (tween != null)
        {
            // Set replaces the tweener's finish delegates, so repeated entries do not stack
            // callbacks.
            EventDelegate.Set(tween.onFinished, OnTweenComplete);
            shouldWaitForTween = true;
        }
        else
        {
            shouldWaitForTween = false;
        }

        Animation anim = spawnedInstance.GetComponent<Animation>();

        if (anim != null)
        {
            ActiveAnimation animEvent;

            // overrideAnim replaces the instance's Animation only when the instance has one at
            // all; an empty clipName plays the default clip.
            if (uiMotionParams.playOverride)
            {
                anim = uiMotionParams.overrideAnim;
                if (string.IsNullOrEmpty(uiMotionParams.clipName))
                {
                    animEvent = ActiveAnimation.Play(anim, AnimationOrTween.Direction.Forward);
                }
                else
                {
                    animEvent = ActiveAnimation.Play(anim, uiMotionParams.clipName, AnimationOrTween.Direction.Forward);
                }
            }
            else
            {
                animEvent = ActiveAnimation.Play(anim, AnimationOrTween.Direction.Forward);
            }
            waitingForTransition = true;
            animEvent.onFinished.Add(new EventDelegate(OnTransitionComplete));
        }
        while( shouldWaitForTween || waitingForTransition)
        {
            yield return null;
        }

        if(StateMachineManager.uiCamera != null)
        {
            StateMachineManager.uiCamera.enabled = true;
        }

        UIScreen screen = spawnedInstance.GetComponent<UIScreen>();
        if (screen != null)
        {
            screen.OnEnter();
            if (contextData != null)
            {
                screen.OnStateResult(contextData);
            }
        }

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// onComplete receives the screen's OnExit value, or null with no instance. Hibernate
    /// deactivates the instance so a later Enter takes the reuse path; otherwise ClearState
    /// destroys it and the next Enter spawns anew.
    /// </summary>
    public void Exit(System.Action<object> onComplete, bool dontTween=false, bool Hibernate = true)
    {
        if (spawnedInstance == null)
        {
            if(onComplete!=null)
                onComplete(null);
            return;
        }
        
        if (dontTween || uiMotionParams.dontTween)
        {
            UIScreen screen = spawnedInstance.GetComponent<UIScreen>();
            object resultData = null;
            if (screen != null)
            {
                resultData = screen.OnExit();
            }

            if (Hibernate || hibernateOnExit)
            {
                spawnedInstance.SetActive(false);
            }
            else
            {
                ClearState();
            }
            if (onComplete != null)
                onComplete(resultData);
        }
        else
        {
            StartCoroutine(Co_Exit(onComplete, Hibernate));
        }
    }

    IEnumerator Co_Exit(System.Action<object> onComplete, bool hibernate)
    {
        yield return null;

        // The instance can be cleared during the waited frame; the coroutine then ends without
        // calling onComplete.
        if (spawnedInstance == null)
        {
            yield break;
        }

        if (StateMachineManager.uiCamera != null && !uiMotionParams.allowInput)
        {
            StateMachineManager.uiCamera.enabled = false;
        }

        UITweener tween = null;
        if (spawnedInstance != null)
        {
            UITweener[] tweeners = spawnedInstance.GetComponentsInChildren<UITweener>(true);
            foreach (UITweener t in tweeners)
            {
                // Group-2 tweens start from their beginning as exit motion, and group-1 tweens are
                // disabled so they do not run alongside. Only the last group-2 tweener is waited
                // for.
                if (t.tweenGroup == 2)
                {
                    t.enabled = true;
                    t.ignoreTimeScale = true;
                    t.PlayForward();
                    t.ResetToBeginning();
                    tween = t;
                }
                else if (t.tweenGroup == 1)
                {
                    t.enabled = false;
                }
            }
        }

        if (tween != null)
        {
            EventDelegate.Set(tween.onFinished, OnTweenComplete);
            shouldWaitForTween = true;
        }
        else
        {
            shouldWaitForTween = false;
        }

        Animation anim = spawnedInstance.GetComponent<Animation>();

        if (anim != null)
        {
            ActiveAnimation animEvent;
            if (uiMotionParams.playOverride)
            {
                anim = uiMotionParams.overrideAnim;
                if(string.IsNullOrEmpty(uiMotionParams.clipName))
                {
                    animEvent = ActiveAnimation.Play(anim, AnimationOrTween.Direction.Reverse);
                }
                else
                {
                    animEvent = ActiveAnimation.Play(anim, uiMotionParams.clipName, AnimationOrTween.Direction.Reverse);
                }
            }
            else
            {
                animEvent = ActiveAnimation.Play(anim, AnimationOrTween.Direction.Reverse);
            }
            waitingForTransition = true;
            animEvent.onFinished.Add(new EventDelegate(OnTransitionComplete));
        }
        while( shouldWaitForTween || waitingForTransition)
        {
            yield return null;
        }

		UIScreen screen = null;
		if (spawnedInstance != null)
		{
        	screen = spawnedInstance.GetComponent<UIScreen>();
        	
        }
        object resultData = null;
		if (screen != null)
        {
            resultData = screen.OnExit();
        }

        if(hibernate || hibernateOnExit)
        {
            spawnedInstance.SetActive(false);
        }
        else
        {
            ClearState();
        }

        // onComplete runs while the UI camera may still be disabled; input returns only
        // afterwards.
        if (onComplete != null)
            onComplete(resultData);

        if (StateMachineManager.uiCamera != null)
        {
            StateMachineManager.uiCamera.enabled = true;
        }
    }

    /// <summary>
    /// After this, the next Enter spawns a fresh copy.
    /// </summary>
    public void ClearState()
    {
        NGUITools.DestroyImmediate(spawnedInstance);
        spawnedInstance = null;
    }

    void OnTransitionComplete()
    {
        waitingForTransition = false;
    }
	
    void OnTweenComplete()
    {
        shouldWaitForTween = false;
    }

	/// <summary>
	/// GetStatePrefab returns an instantiated copy of the resource, or null when the path fails to
	/// load. The copy is parented under this State at unit scale.
	/// </summary>
	public void SpawnStatePrefab()
	{
		GameObject prefab = SingletonMonobehavior<StateMachineManager>.Instance.GetStatePrefab(prefabToSpawn) as GameObject;

		spawnedInstance = prefab;
		if(spawnedInstance == null)
		{
			Debug.LogError("State failed to spawn prefab of type: ");
			return;
		}
		spawnedInstance.transform.parent = transform;
		spawnedInstance.transform.localScale = Vector3.one;
        // Unless overrideTweens is set, group-1 tweeners are enabled and group-2 ones disabled,
        // and group-1 UIPlayTween components start forward immediately.
        if (!uiMotionParams.overrideTweens)
        {
            UITweener[] tweeners = spawnedInstance.GetComponentsInChildren<UITweener>(true);
            foreach (UITweener tween in tweeners)
            {
                if (tween.tweenGroup > 0 && tween.tweenGroup < 3)
                {
                    tween.enabled = (tween.tweenGroup == 1);
                    tween.ignoreTimeScale = true;
                }
            }
            UIPlayTween[] tweens = spawnedInstance.GetComponentsInChildren<UIPlayTween>(true);
            if (tweens != null)
            {
                foreach (UIPlayTween tween in tweens)
                {
                    if ((tween.tweenGroup > 0) && (tween.tweenGroup < 3))
                    {
                        tween.enabled = (tween.tweenGroup == 1);
                        if (tween.tweenGroup == 1)
                        {
                            tween.Play(true);
                        }
                    }
                }
            }
        }
    }
}
