/// <summary>
/// The keys of a Google Play purchase's receipt and signature in a MarketPurchase's Extra.
/// </summary>
public static class MarketUnityIAP
{
	/// <summary>
	/// These keys are matched as exact strings against the purchase's Extra.
	/// </summary>
	public const string JSON_KEY_PURCHASE_JSON = "com.android.vending.purchase.data";
	public const string JSON_KEY_PURCHASE_SIGNATURE = "com.android.vending.purchase.data.signature";
}
