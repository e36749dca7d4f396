// Stand-in for Soomla.Store's store assets: the interface a game's IStoreAssets implements and the items it lists
// (currencies, currency packs, goods, categories), each bought through the market at a product id and a price.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		VirtualGood[] GetGoods();

		VirtualCurrencyPack[] GetCurrencyPacks();
	}

	public abstract class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		internal readonly string productId;
		internal readonly double price;

		public PurchaseWithMarket(string productId, double price)
		{
			this.productId = productId;
			this.price = price;
		}
	}

	public class VirtualCurrency
	{
		public VirtualCurrency(string name, string description, string itemId)
		{
		}
	}

	public abstract class PurchasableVirtualItem
	{
		public readonly string ItemId;
		internal readonly PurchaseType purchaseType;

		protected PurchasableVirtualItem(string itemId, PurchaseType purchaseType)
		{
			ItemId = itemId;
			this.purchaseType = purchaseType;
		}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(itemId, purchaseType)
		{
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string itemId, PurchaseType purchaseType) : base(itemId, purchaseType)
		{
		}
	}

	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(itemId, purchaseType)
		{
		}
	}

	public class VirtualCategory
	{
		public VirtualCategory(string name, List<string> goodItemIds)
		{
		}
	}

	// What the market answers for a product: its id and its price as the market shows it.
	[Serializable]
	public class MarketItem
	{
		public string ProductId;
		public string MarketPriceAndCurrency;
	}
}
