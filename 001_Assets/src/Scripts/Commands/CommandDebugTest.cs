/// <summary>
/// Carries a debug string under the DebugTest command id.
/// </summary>
public class CommandDebugTest : UserCommand
{
    public string DebugPrint;
    
    public CommandDebugTest(string debugPrint) : base(CommandId.DebugTest)
    {
        DebugPrint = debugPrint;
    }
}
