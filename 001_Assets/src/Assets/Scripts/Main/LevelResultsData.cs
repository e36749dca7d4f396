/// <summary>
/// Carries a finished stage's outcome: whether the player won and the time played.
/// </summary>
public class LevelResultsData
{
	public bool playerWon;

	public float timeplayed;
}
