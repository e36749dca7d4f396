/*
 * Serializable data linking one rail to an offshoot rail at a 0–1 position, with direction flags
 * and width.
 */
using UnityEngine;

[System.Serializable]
public class AdjacentRailInfo {
    public EntityRail adjancentRail;
    [Range(0.0f, 1.0f)] public float percentOnRail;
    public EntityRail offshotRail;
    public bool effectForwardMoving;
    public bool effectBackwardMoving;
    public float adjancentWidth = 0.2f;
}
