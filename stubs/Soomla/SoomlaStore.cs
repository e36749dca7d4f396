// Stand-in for Soomla.Store's SoomlaStore and StoreEvents: billing on this device. Initialising works, billing is
// supported, the market lists the game's own store assets at their prices, and every purchase comes back unpaid
// (cancelled) unless a test has set Billing.Paid, when it comes back with a receipt that Billing issued. As the store
// service answers asynchronously, every event is raised on the next frame by a hidden object (StoreService).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Soomla.Store
{
	public class SoomlaStore
	{
		public static bool Initialized { get { return StoreService.Exists && StoreService.Current.assets != null; } }

		public static bool Initialize(IStoreAssets storeAssets)
		{
			if (Initialized)
				return false;
			StoreService.Current.assets = storeAssets;
			StoreService.Current.Raise(() => StoreEvents.OnSoomlaStoreInitialized?.Invoke());
			return true;
		}

		public static void StartIabServiceInBg()
		{
			StoreService.Current.Raise(() => StoreEvents.OnBillingSupported?.Invoke());
		}

		// The billing service here holds nothing open, so there is nothing to stop.
		public static void StopIabServiceInBg()
		{
		}

		public static void RefreshMarketItemsDetails()
		{
			if (!Initialized)
			{
				StoreService.Current.Raise(() => StoreEvents.OnMarketItemsRefreshFailed?.Invoke("SoomlaStore is not initialized"));
				return;
			}
			List<MarketItem> items = StoreService.Current.Listed()
				.Select(p => new MarketItem { ProductId = p.Value.productId, MarketPriceAndCurrency = "$" + p.Value.price.ToString("0.00", CultureInfo.InvariantCulture) })
				.ToList();
			StoreService.Current.Raise(() => StoreEvents.OnMarketItemsRefreshFinished?.Invoke(items));
		}

		public static void BuyMarketItem(string productId, string payload)
		{
			PurchasableVirtualItem item = Initialized
				? StoreService.Current.Listed().Where(p => p.Value.productId == productId).Select(p => p.Key).FirstOrDefault()
				: null;
			if (item == null)
				throw new KeyNotFoundException("SoomlaStore: no market item with product id '" + productId + "'");
			if (!Billing.Paid)
			{
				StoreService.Current.Raise(() => StoreEvents.OnMarketPurchaseCancelled?.Invoke(item));
				return;
			}
			KeyValuePair<string, string> receipt = Billing.Issue(productId, payload);
			var extra = new Dictionary<string, string>
			{
				{ "receipt", receipt.Key },
				{ "token", receipt.Value },
				{ "com.android.vending.purchase.data", receipt.Key },
				{ "com.android.vending.purchase.data.signature", receipt.Value },
				{ "developerPayload", receipt.Key },
				{ "googleSignature", receipt.Value }
			};
			StoreService.Current.Raise(() => StoreEvents.OnMarketPurchase?.Invoke(item, payload, extra));
		}
	}

	public class StoreEvents
	{
		public delegate void Action();

		public static Action OnSoomlaStoreInitialized;
		public static Action OnBillingSupported;
		public static Action OnBillingNotSupported;
		public static System.Action<List<MarketItem>> OnMarketItemsRefreshFinished;
		public static System.Action<string> OnMarketItemsRefreshFailed;
		public static System.Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static System.Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static System.Action<int> OnUnexpectedStoreError;
	}

	// The store service: the assets it was initialised with, and the events waiting for the next frame.
	internal sealed class StoreService : MonoBehaviour
	{
		static StoreService current;
		internal IStoreAssets assets;
		readonly List<KeyValuePair<int, System.Action>> pending = new List<KeyValuePair<int, System.Action>>();

		internal static bool Exists { get { return current != null; } }

		internal static StoreService Current
		{
			get
			{
				if (current == null)
				{
					var go = new GameObject("SoomlaStore");
					go.hideFlags = HideFlags.HideAndDontSave;
					DontDestroyOnLoad(go);
					current = go.AddComponent<StoreService>();
				}
				return current;
			}
		}

		// The items sold through the market, with their market product.
		internal IEnumerable<KeyValuePair<PurchasableVirtualItem, PurchaseWithMarket>> Listed()
		{
			return assets.GetGoods().Cast<PurchasableVirtualItem>().Concat(assets.GetCurrencyPacks())
				.Where(i => i.purchaseType is PurchaseWithMarket)
				.Select(i => new KeyValuePair<PurchasableVirtualItem, PurchaseWithMarket>(i, (PurchaseWithMarket)i.purchaseType));
		}

		internal void Raise(System.Action raise)
		{
			pending.Add(new KeyValuePair<int, System.Action>(Time.frameCount, raise));
		}

		void Update()
		{
			foreach (KeyValuePair<int, System.Action> p in pending.Where(p => p.Key < Time.frameCount).ToList())
			{
				pending.Remove(p);
				p.Value();
			}
		}
	}
}
