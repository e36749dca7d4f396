/// <summary>
/// String names of two audio events: a clicker hit and a spawn.
/// </summary>
public static class AudioConstants
{
	public const string clickerHit = "ClickerHit";
	public const string spawn = "Spawn";
}
