/*
 * Wraps an assigned Animation so it plays only when Play is called, and reports whether it is
 * playing; with none assigned, both calls do nothing.
 */
using UnityEngine;

public class StateTransition : MonoBehaviour
{
    public new Animation animation;
    public enum TransitionType
    {
        In,
        Out,
        Custom
    }
    public TransitionType transitionType;

    public string customTransitionType;

    void Awake()
    {
        if (animation != null)
        {
            // Keeps the clip from starting on load.
            animation.playAutomatically = false;
        }
    }

    public void Play()
    {
        //Play standard animator
        if (animation != null)
        {
            animation.Play();
        }
    }
    public bool IsPlaying()
    {
        if (animation != null)
        {
            return animation.isPlaying;
        }
        return false;
    }
}
