/// <summary>
/// Error messages of the buff system: no free buff holder, an unheld buff, no buff script.
/// </summary>
public static class EC
{
	public const string Buff_BuffHolderBreach = "BuffManager: every buff holder is in use.";
	public const string Buff_CannotRemoveBuff = "Buff: the buff to remove is not held.";
	public const string Buff_NoScriptFoundOnObject = "BuffManager: the buff object has no buff script.";
}
