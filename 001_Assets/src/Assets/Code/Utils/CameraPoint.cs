using UnityEngine;

/// <summary>
/// Marker component with no behaviour that also runs in edit mode.
/// </summary>
[ExecuteInEditMode]
public class CameraPoint : MonoBehaviour {
}
