/// <summary>
/// Holds audio event path strings as compile-time constants.
/// </summary>
public static class FabricEventLibrary
{
	public const string audio_SFX_GU_onCastleSquat = "audio/SFX/GU/onCastleSquat";
}
