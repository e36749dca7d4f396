using UnityEngine;

/// <summary>
/// User stats for battle
/// </summary>
public class Stats
{
    /// <summary>
    /// Counters start at zero; cap, gold per tick and nukes start nonzero.
    /// </summary>
    public int unitsCreated;
    public int unitsLost;
    public int unitCap = 50;
    public int unitCount;

    public int gold;
    public int goldPerTick = 100;
    
    public int nukes = 100;
};
