/// <summary>
/// Carries a currency type and an amount, and derives from Command rather than UserCommand, unlike
/// the other command classes here.
/// </summary>
public class CommandCurrencyChange : Command {

    public CurrencyType currencyType;
    public int Amount;

    public CommandCurrencyChange(CurrencyType type, int amount) : base(CommandId.CurrencyChange)
    {
	    this.currencyType = type;
        this.Amount = amount;
    }
}
