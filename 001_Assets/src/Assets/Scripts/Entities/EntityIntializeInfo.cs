/// <summary>
/// Carries per-entity creation settings; rail ids and starting health default to -1, collision to
/// enabled.
/// </summary>
public class EntityIntializeInfo
{
	public EntityType type;

	public DamageType damageType;
	public int layer;
	public int playerId;
	public int railId = -1;
	public float startingHealth = -1f;
	public bool enableCollision = true;
	public int travelToRailId = -1;
}
