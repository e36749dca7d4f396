/*
 * One baked frame: its mesh plus per-bone local poses keyed by bone name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationFrame
{
    public Mesh mesh;
    public Dictionary<string, Vector3> bonePosition;
    public Dictionary<string, Quaternion> boneRotation;
}
