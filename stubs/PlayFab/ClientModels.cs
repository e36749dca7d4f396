// Stand-in for the old PlayFab SDK's client models (PlayFab.ClientModels): the requests the game sends, the
// results it reads, the catalog items and the inventory items; public fields, so they save as the game saves them.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public class LoginWithAndroidDeviceIDRequest
	{
		public string AndroidDeviceId;
		public string OS;
		public string AndroidDevice;
		public bool CreateAccount;
	}

	public class LoginWithPlayFabRequest
	{
		public string Username;
		public string Password;
	}

	public class LoginResult
	{
		public string PlayFabId;
	}

	public class RegisterPlayFabUserRequest
	{
		public string Username;
		public string Password;
		public string Email;
		public string Origination;
	}

	public class RegisterPlayFabUserResult
	{
		public string PlayFabId;
	}

	public class LinkAndroidDeviceIDRequest
	{
		public string AndroidDeviceId;
		public string OS;
		public string AndroidDevice;
	}

	public class LinkAndroidDeviceIDResult
	{
	}

	public class LinkFacebookAccountRequest
	{
		public string AccessToken;
		public bool ForceLink;
	}

	public class LinkFacebookAccountResult
	{
	}

	public class AddUserVirtualCurrencyRequest
	{
		public string VirtualCurrency;
		public int Amount;
	}

	public class SubtractUserVirtualCurrencyRequest
	{
		public string VirtualCurrency;
		public int Amount;
	}

	/// <summary>
	/// Empty in this stub, whereas PlayFab's result carries the currency code, the change made and
	/// the new balance.
	/// </summary>
	public class ModifyUserVirtualCurrencyResult
	{
	}

	public class PurchaseItemRequest
	{
		public string ItemId;
		public string CatalogVersion;
		public string VirtualCurrency;
		public int Price;
	}

	public class PurchaseItemResult
	{
		public List<ItemInstance> Items;
	}

	/// <summary>
	/// PlayFab's request names the item by its instance id (ItemInstanceId). This stub takes the
	/// catalog ItemId instead.
	/// </summary>
	public class ConsumeItemRequest
	{
		public string ItemId;
		public int ConsumeCount;
	}

	public class ConsumeItemResult
	{
		public int RemainingUses;
	}

	public class GetUserInventoryRequest
	{
	}

	public class GetUserInventoryResult
	{
		public List<ItemInstance> Inventory;
		public Dictionary<string, int> VirtualCurrency;
	}

	public class ValidateGooglePlayPurchaseRequest
	{
		public string ReceiptJson;
		public string Signature;
	}

	public class ValidateGooglePlayPurchaseResult
	{
	}

	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
	}

	public class UpdateUserDataResult
	{
	}

	public class GetUserDataRequest
	{
		public List<string> Keys;
	}

	public class GetUserDataResult
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	public class UserDataRecord
	{
		public string Value;
	}

	public class GetCatalogItemsRequest
	{
		public string CatalogVersion;
	}

	public class GetCatalogItemsResult
	{
		public List<CatalogItem> Catalog;
	}

	public class GetTitleNewsRequest
	{
	}

	public class GetTitleNewsResult
	{
		public List<TitleNewsItem> News;
	}

	public class TitleNewsItem
	{
		public string Title;
		public string Body;
	}

	public class CatalogItem
	{
		public string ItemId;
		public string ItemClass;
		public string DisplayName;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public CatalogItemConsumableInfo Consumable;
		public CatalogItemBundleInfo Bundle;
		public CatalogItemContainerInfo Container;
		public Dictionary<string, string> Attributes;
	}

	public class CatalogItemConsumableInfo
	{
		public uint? UsageCount;
		public uint? UsagePeriod;
	}

	public class CatalogItemBundleInfo
	{
		public List<string> BundledItems;
		public List<uint> BundledItemsQuantity;
		public Dictionary<string, uint> BundledVirtualCurrencies;
	}

	/// <summary>
	/// Empty here, unlike PlayFab's, which names the container's key item and lists its contents.
	/// </summary>
	public class CatalogItemContainerInfo
	{
	}

	/// <summary>
	/// Carries no ItemInstanceId, which PlayFab's item instance has.
	/// </summary>
	public class ItemInstance
	{
		public string ItemId;
		public string ItemClass;
		public string DisplayName;
		public int? RemainingUses;
		public DateTime? PurchaseDate;
		public DateTime? Expiration;
	}
}
