/*
 * Serializable bundle of per-state motion settings: tween override and skip flags, an optional
 * animation clip, input permission, input layer.
 */
using UnityEngine;
using System;

[Serializable]
public class StateMotionData
{
    public const int tweenIntroGroup = 1;
    public const int tweenOutroGroup = 2;

    public bool overrideTweens;
    public bool allowInput;
    public bool playOverride;
    public Animation overrideAnim;
    public string clipName;
    public bool dontTween;
    [SerializeField]
    public LayerMask inputLayer;
}
