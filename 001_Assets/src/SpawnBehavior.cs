/// <summary>
/// Callback signature taking a unit's spawn data, railId and travelToRail.
/// </summary>
public delegate void SpawnBehavior(SpawnUnitData data, int railId, int travelToRail);
