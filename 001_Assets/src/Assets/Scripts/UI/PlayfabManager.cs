using System;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;

public class ValidateATCRequest
{
	public string ReceiptJson;
	public string Signature;
}

public class ValidateATCResult
{
}

public class GrantOfferItemRequest
{
	public string ItemId;
}

public class GrantOfferItemResult
{
	public ItemInstance Item;
}

/// <summary>
/// The offers' calls on PlayFab: an Android transaction validated by its receipt (which grants the offer's catalog
/// item), and the offer's item looked up in the player's inventory once granted.
/// </summary>
public static class PlayfabManager
{
	public static void ValidateAndroidTransactionId(ValidateATCRequest request, Action<ValidateATCResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
	{
		PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest()
		{
			ReceiptJson = request.ReceiptJson,
			Signature = request.Signature
		}, result => resultCallback(new ValidateATCResult()), error => errorCallback(error), customData);
	}

	public static void GrantOfferItem(GrantOfferItemRequest request, Action<GrantOfferItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
	{
		PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
		{
			ItemInstance item = result.Inventory.FirstOrDefault(i => i.ItemId == request.ItemId);
			if (item != null)
				resultCallback(new GrantOfferItemResult() { Item = item });
			else
				errorCallback(new PlayFabError() { Error = PlayFabErrorCode.ItemNotFound, ErrorMessage = "Offer item " + request.ItemId + " was not granted" });
		}, error => errorCallback(error), customData);
	}
}
