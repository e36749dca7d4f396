using UnityEngine;

/// <summary>
/// Serializable so Unity can edit and save it per entity.
/// </summary>
[System.Serializable]
public class EntityAggroLocalData
{
    /// <summary>
    /// Range (x is inactive aggro, y is active aggro)
    /// </summary>
    public Vector2 aggroRange = new Vector2(0,1);
}
