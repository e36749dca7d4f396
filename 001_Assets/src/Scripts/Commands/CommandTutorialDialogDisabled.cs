/// <summary>
/// Carries the number of the tutorial pop-up being disabled.
/// </summary>
public class CommandTutorialDialogDisabled : UserCommand
{
	public int popUpNumber;
	
    public CommandTutorialDialogDisabled(int popNum) : base(CommandId.DisableTutorialDialog)
    {
        popUpNumber = popNum;
    }
}
