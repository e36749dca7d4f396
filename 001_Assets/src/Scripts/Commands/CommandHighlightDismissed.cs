/// <summary>
/// Carries the number of the dismissed highlight screen, under the HighlightEnded id.
/// </summary>
public class CommandHighlightDismissed : UserCommand
{
	public int highlightScreenNumber;

    public CommandHighlightDismissed(int highlightNum) : base(CommandId.HighlightEnded)
    {
		highlightScreenNumber = highlightNum;
    }
}
