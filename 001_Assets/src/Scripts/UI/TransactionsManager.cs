using System;
using System.Collections;
using PlayFab;

// Sends a queue of transactions to the server, then takes the server's inventory and balances back.
public static class TransactionsManager
{
	public static void ProcessServerMessages(TransactionQueue queue, Action onComplete, Action<PlayFabError> onError)
	{
		queue.Owner.StartCoroutine(Process(queue.Owner, onComplete, onError));
	}

	static IEnumerator Process(PlayerData playerData, Action onComplete, Action<PlayFabError> onError)
	{
		// One sync runs at a time: wait for the one under way
		while (playerData.IsSyncing())
		{
			yield return null;
		}
		playerData.SyncWithServer(onComplete, error => onError(error));
	}
}
