/*
 * A function type that turns a 3D vector into a 2D one.
 */
using UnityEngine;

public delegate Vector2 Vec3ToVec2(Vector3 vec);
