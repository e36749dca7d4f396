/*
 * Plain serializable attack settings: per-entity cooldown and range, plus shared hit timing,
 * aiming and turn limits.
 */
using System;
using UnityEngine;

//Local Data
[Serializable]
public class EntityAttackLocalData
{
    public float timeBetweenAttacks = 2f;
    /// <summary>
    /// x is the minimum and y the maximum distance, each widened by the target's radius.
    /// </summary>
    public Vector2 attackRange = new Vector2(0f, 1f);
}

//Shared Data
[Serializable]
public class EntityAttackSharedData
{
    public float onContactPerc;
    public float onContactPercVariant;
    public bool mustAimAtTarget=true;
    /// <summary>
    /// Degrees per second; turning multiplies it by the frame time.
    /// </summary>
    public float attackMaxTurnDegrees = 40f;
}
