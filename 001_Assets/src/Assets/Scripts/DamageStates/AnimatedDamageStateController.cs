/*
 * Adds baked-animation playback to damage-state switching. Initialize caches the AnimationBaker of
 * each damage state, null where a state has none, plus the one for the destroyed state. Activating
 * a state or destroying it loops the ATTACK clip, while damage and heal play reaction clips.
 */
using UnityEngine;
using System;

[Serializable]
public class AnimatedDamageStateController : DamageStatePrefabController
{
    protected AnimationBaker[]      stateAnimators;
    protected AnimationBaker        destroyedStateAnimator;

    public override void Initialize()
    {
        // These are filled before base.Initialize runs, so any state activation it triggers can
        // find them.
        stateAnimators = new AnimationBaker[damageStates.Length];
        for (int i = 0; i < damageStates.Length; ++i)
        {
            stateAnimators[i] = damageStates[i].GetComponent<AnimationBaker>();
        }

        if (destroyedState)
        {
            destroyedStateAnimator = destroyedState.GetComponent<AnimationBaker>();
        }
        base.Initialize();
    }

    public override void SetDestroyed()
    {
        base.SetDestroyed();

        if (destroyedStateAnimator)
        {
            destroyedStateAnimator.Play(Constants.AnimationClassName.ATTACK, WrapMode.Loop);
        }
    }

    protected override void OnSetState(int index, bool setActive)
    {
        base.OnSetState(index, setActive);
        if (setActive)
        {
            PlayCurrentAnimation(index, Constants.AnimationClassName.ATTACK);
        }
    }

    protected override float OnDamage()
    {
        // Returns the longer of the base delay and the reaction clip length; for example, a base
        // of 0.5 and a clip of 1.2 give 1.2.
        return Mathf.Max(base.OnDamage(), PlayCurrentAnimation(currStateIndex, Constants.AnimationClassName.REACT_ONE_HIT));
    }

    protected override float OnHeal()
    {
        return Mathf.Max(base.OnHeal(), PlayCurrentAnimation(currStateIndex, Constants.AnimationClassName.REACT_ONE_SHOT));
    }

    /// <summary>
    /// Returns 0 when the index is out of range or the state has no baker, so callers fall back to
    /// the base result.
    /// </summary>
    private float PlayCurrentAnimation(int stateIndex, string animationName)
    {
        float duration = 0.0f;
        if (stateIndex >= 0 && stateIndex < stateAnimators.Length && stateAnimators[stateIndex])
        {
            duration = stateAnimators[stateIndex].Play(animationName, WrapMode.Loop);
        }
        return duration;
    }
}
