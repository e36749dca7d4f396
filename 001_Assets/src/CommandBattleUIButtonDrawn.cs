/// <summary>
/// Carries the name of a battle UI button that was drawn.
/// </summary>
public class CommandBattleUIButtonDrawn : UserCommand
{
    public string uiName;

    public CommandBattleUIButtonDrawn(string UIName) : base(CommandId.BattleUIButtonDrawn)
    {
        uiName = UIName;
    }
}
