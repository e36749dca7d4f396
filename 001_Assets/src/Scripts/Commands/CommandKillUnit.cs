/// <summary>
/// Carries an optional unit to kill, which defaults to null.
/// </summary>
public class CommandKillUnit : UserCommand
{
    public EntityBase Unit;

    public CommandKillUnit(EntityBase unit = null) : base(CommandId.KillUnit)
	{
	    Unit = unit;
	}
}
