/// <summary>
/// The default number format "n0": digits grouped, with no decimal places.
/// </summary>
public static class LocalizationManager
{
	public const string DEFAULT_NUMBER_FORMAT = "n0";
}
