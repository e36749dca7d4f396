/// <summary>
/// The team whose collisions the battle screen's callouts look for: the enemy, whose units come from the right.
/// </summary>
static class CollisionLayer
{
	/// <summary>
	/// Const, so it can be used in switch cases and attribute arguments.
	/// </summary>
	public const int Default = 1;
}
