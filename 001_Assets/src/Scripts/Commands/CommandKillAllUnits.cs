/// <summary>
/// Carries one player id under the KillAllUnits command id.
/// </summary>
public class CommandKillAllUnits : UserCommand 
{
    public int playerId;

    public CommandKillAllUnits(int playerId) : base(CommandId.KillAllUnits)
    {
        this.playerId = playerId;
    }
}
