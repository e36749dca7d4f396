// The player's transactions that wait for the server: currencies added or spent, purchases and consumed items,
// as PlayerData keeps them.
public class TransactionQueue
{
	readonly PlayerData playerData;

	TransactionQueue(PlayerData playerData)
	{
		this.playerData = playerData;
	}

	public PlayerData Owner
	{
		get { return playerData; }
	}

	public static TransactionQueue Current()
	{
		return new TransactionQueue(SingletonMonobehavior<PlayerData>.Instance);
	}
}
