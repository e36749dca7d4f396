using UnityEngine;

/// <summary>
/// UI abstraction for savior deployment behavior
/// </summary>
public abstract class SaviorDrag
{
    /// <summary>
    /// Current savior being used.
    /// </summary>
    public readonly TeamSaviorInfo saviorInfo;

    /// <summary>
    /// Current player being played
    /// </summary>
    public readonly int playerId;

    /// <summary>
    /// Cause the savior to call in its info
    /// </summary>
    public abstract void Deploy();

    /// <summary>
    /// If the mouse is over a valid target.
    /// </summary>
    public abstract bool CanDeploy();

    /// <summary>
    /// Constructor
    /// </summary>
    public SaviorDrag(TeamSaviorInfo info, int playerId)
    {
        // Both fields are readonly, so a drag stays tied to one savior and one player for its
        // lifetime.
        saviorInfo = info;
        
        this.playerId = playerId;
    }
}
