/// <summary>
/// A command with no parameters, sent under CommandId.ResetSaviorTimers.
/// </summary>
public class CommandResetSaviorTimers : UserCommand
{
    public CommandResetSaviorTimers() : base(CommandId.ResetSaviorTimers)
    {}
}
