/// <summary>
/// Each value is a lookup key for states, sounds, resources, currencies or tags. The values must
/// stay exact, even where the field name differs.
/// </summary>
public static class Const
{
	// UI states
	public const string S_DailyBonus = "DailyBonus";
	public const string S_UnitUpgradeScreen = "UnitUpgradeState";
	public const string S_TowerUpgradeScreen = "Workshop";

	// Sounds and playlists
	public const string S_UnlockerSound = "LevelUnlock";
	public const string P_LevelUpTheme = "LevelUpStinger";

	// Resources
	public const string TEXTUREFILELOCATION_UNITS = "MenusAtlas_LOD0/Portraits/";

	// Virtual currencies of the catalog bundles
	public const string CURRENCY_GRAVITE = "gravite";
	public const string CURRENCY_GOLD = "gold";

	// Objects
	public const string TAG_WORLDMAP = "WorldMap";
}
