/*
 * Serializable per-bullet tuning values: power, speed, hit chance and critical settings.
 */
using System;
using UnityEngine;

[Serializable]
public class BulletBaseLocalData {
    public float bulletPower = 10f;
    public float bulletSpeed = 4f;
    public float chanceToHit;
    public float chanceToCritical;
    public float criticalModifier;
}
