/// <summary>
/// String keys shared by the battle code. Changing a value changes what every lookup by that key
/// finds.
/// </summary>
public static class Globals
{
	// Resources
	public const string PORTRAITS_PATH = "MenusAtlas_LOD0/Portraits/";

	// Columns of the battle time tuning sheet
	public const string VariableKey_DamageRecieved = "DamageRecieved";

	// Animation clips
	public const string AnimationKey_Idle = "Idle";
	public const string AnimationKey_IdleSelected = "IdleSelected";
	public const string AnimationKey_Death = "Die";
	public const string AnimationKey_VictoryStart = "VictoryStart";
	public const string AnimationKey_VictoryEnd = "VictoryEnd";

	// Fields of the local data that buffs change
	public const string BuffField_Speed = "moveSpeed";
}
