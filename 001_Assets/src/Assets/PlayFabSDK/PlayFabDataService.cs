using System;
using PlayFab;
using PlayFab.ClientModels;

public class PurchaseMarketItemAndroidRequest
{
	public string ReceiptJson;
	public string Signature;
}

/// <summary>
/// The game's calls on its PlayFab data: a Google Play purchase claimed by its receipt, and the application's
/// stored data cleared.
/// </summary>
public static class PlayFabDataService
{
	public static string DeviceUniqueIdentifier { get; set; }

	public static void PurchaseMarketItemAndroid(PurchaseMarketItemAndroidRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
	{
		PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest()
		{
			ReceiptJson = request.ReceiptJson,
			Signature = request.Signature
		}, result => resultCallback(result), error => errorCallback(error), customData);
	}

	public static void ClearApplicationStorage(Action onCleared)
	{
		PlayFabData.ForgetAllCredentials();
		CompressedDataCache.RemoveAll();
		onCleared();
	}
}
