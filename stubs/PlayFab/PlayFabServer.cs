// Stand-in for the PlayFab title's server: accounts, sessions, inventories, virtual currencies, user data and used
// receipts kept in PlayFabServer.json under one persistentDataPath; the catalog, the title's currencies (with the
// balances a new account starts with) and its news read from PlayFab/catalog.json next to the build. A refused
// request throws ServerError, which becomes a PlayFabError.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
	internal class ServerError : Exception
	{
		public readonly PlayFabErrorCode Code;

		public ServerError(PlayFabErrorCode code, string message) : base(message) { Code = code; }
	}

	internal class PlayFabServer
	{
		internal class Title
		{
			public List<string> VirtualCurrencies = new List<string>();
			public Dictionary<string, int> InitialDeposits = new Dictionary<string, int>();
			public List<CatalogItem> Catalog = new List<CatalogItem>();
			public List<TitleNewsItem> News = new List<TitleNewsItem>();
		}

		internal class Account
		{
			public string PlayFabId;
			public string Username;
			public string Password;
			public string Email;
			public string AndroidDeviceId;
			public List<ItemInstance> Inventory = new List<ItemInstance>();
			public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
			public Dictionary<string, string> Data = new Dictionary<string, string>();
		}

		internal class State
		{
			public List<Account> Accounts = new List<Account>();
			public Dictionary<string, string> Sessions = new Dictionary<string, string>();
			public List<string> UsedReceipts = new List<string>();
		}

		static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		static Title title;

		public readonly string Folder;
		readonly State state;

		static Title TitleData
		{
			get
			{
				if (title == null)
					title = JsonSerializer.Deserialize<Title>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFab", "catalog.json")), json);
				return title;
			}
		}

		string FilePath { get { return Path.Combine(Folder, "PlayFabServer.json"); } }

		public PlayFabServer(string folder)
		{
			Folder = folder;
			state = File.Exists(FilePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(FilePath), json) : new State();
		}

		void Save()
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(state, json));
		}

		static T Copy<T>(T value) { return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, json), json); }

		// Accounts and sessions: a login answers the player's PlayFabId and a new session ticket.

		string OpenSession(Account account)
		{
			string ticket = account.PlayFabId + "-" + Guid.NewGuid().ToString("N");
			state.Sessions[ticket] = account.PlayFabId;
			Save();
			return ticket;
		}

		Account CreateAccount()
		{
			var account = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
			account.VirtualCurrency = new Dictionary<string, int>(TitleData.InitialDeposits);
			state.Accounts.Add(account);
			return account;
		}

		Account Player(string ticket)
		{
			string id;
			if (ticket == null || !state.Sessions.TryGetValue(ticket, out id))
				throw new ServerError(PlayFabErrorCode.NotAuthenticated, "This API method requires a logged-in player.");
			return state.Accounts.First(a => a.PlayFabId == id);
		}

		public KeyValuePair<string, string> LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request)
		{
			Account account = state.Accounts.FirstOrDefault(a => a.AndroidDeviceId != null && a.AndroidDeviceId == request.AndroidDeviceId);
			if (account == null && !request.CreateAccount)
				throw new ServerError(PlayFabErrorCode.AccountNotFound, "No account is linked to this Android device ID.");
			if (account == null)
			{
				account = CreateAccount();
				account.AndroidDeviceId = request.AndroidDeviceId;
			}
			return new KeyValuePair<string, string>(account.PlayFabId, OpenSession(account));
		}

		public KeyValuePair<string, string> LoginWithPlayFab(LoginWithPlayFabRequest request)
		{
			Account account = FindUser(request.Username);
			if (account == null)
				throw new ServerError(PlayFabErrorCode.AccountNotFound, "User not found.");
			if (account.Password != request.Password)
				throw new ServerError(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password.");
			return new KeyValuePair<string, string>(account.PlayFabId, OpenSession(account));
		}

		Account FindUser(string username)
		{
			return state.Accounts.FirstOrDefault(a => a.Username != null && string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
		}

		public KeyValuePair<string, string> RegisterPlayFabUser(RegisterPlayFabUserRequest request)
		{
			if (FindUser(request.Username) != null)
				throw new ServerError(PlayFabErrorCode.UsernameNotAvailable, "Username not available.");
			Account account = CreateAccount();
			account.Username = request.Username;
			account.Password = request.Password;
			account.Email = request.Email;
			return new KeyValuePair<string, string>(account.PlayFabId, OpenSession(account));
		}

		public LinkAndroidDeviceIDResult LinkAndroidDeviceID(string ticket, LinkAndroidDeviceIDRequest request)
		{
			Account account = Player(ticket);
			if (account.AndroidDeviceId != null)
				throw new ServerError(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to an Android device.");
			if (state.Accounts.Any(a => a.AndroidDeviceId == request.AndroidDeviceId))
				throw new ServerError(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Android device is linked to another account.");
			account.AndroidDeviceId = request.AndroidDeviceId;
			Save();
			return new LinkAndroidDeviceIDResult();
		}

		public LinkFacebookAccountResult LinkFacebookAccount(string ticket, LinkFacebookAccountRequest request)
		{
			Player(ticket);
			throw new ServerError(PlayFabErrorCode.InvalidFacebookToken, "Facebook did not accept the access token: the player is signed out of Facebook.");
		}

		// Virtual currencies

		static void CheckCurrency(string code)
		{
			if (!TitleData.VirtualCurrencies.Contains(code))
				throw new ServerError(PlayFabErrorCode.InvalidVirtualCurrency, "The title has no virtual currency " + code + ".");
		}

		static int Balance(Account account, string code)
		{
			int balance;
			return account.VirtualCurrency.TryGetValue(code, out balance) ? balance : 0;
		}

		public ModifyUserVirtualCurrencyResult AddUserVirtualCurrency(string ticket, AddUserVirtualCurrencyRequest request)
		{
			Account account = Player(ticket);
			CheckCurrency(request.VirtualCurrency);
			account.VirtualCurrency[request.VirtualCurrency] = Balance(account, request.VirtualCurrency) + request.Amount;
			Save();
			return new ModifyUserVirtualCurrencyResult();
		}

		public ModifyUserVirtualCurrencyResult SubtractUserVirtualCurrency(string ticket, SubtractUserVirtualCurrencyRequest request)
		{
			Account account = Player(ticket);
			CheckCurrency(request.VirtualCurrency);
			int balance = Balance(account, request.VirtualCurrency);
			if (balance < request.Amount)
				throw new ServerError(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: " + balance + " " + request.VirtualCurrency + ".");
			account.VirtualCurrency[request.VirtualCurrency] = balance - request.Amount;
			Save();
			return new ModifyUserVirtualCurrencyResult();
		}

		// Catalog, purchases and the inventory

		static CatalogItem FindItem(string itemId)
		{
			CatalogItem item = TitleData.Catalog.FirstOrDefault(i => i.ItemId == itemId);
			if (item == null)
				throw new ServerError(PlayFabErrorCode.ItemNotFound, "Item " + itemId + " is not in the catalog.");
			return item;
		}

		// A bundle is opened: its currencies and items go to the player, and the bundle itself stays in the inventory
		// as any item does. A consumable adds its uses to the instance the player has; any other item is a new instance.
		static void Grant(Account account, CatalogItem item, int count, List<ItemInstance> granted)
		{
			if (item.Bundle != null)
			{
				if (item.Bundle.BundledVirtualCurrencies != null)
					foreach (KeyValuePair<string, uint> c in item.Bundle.BundledVirtualCurrencies)
						account.VirtualCurrency[c.Key] = Balance(account, c.Key) + (int)c.Value * count;
				if (item.Bundle.BundledItems != null)
					for (int i = 0; i < item.Bundle.BundledItems.Count; i++)
					{
						int quantity = item.Bundle.BundledItemsQuantity != null && i < item.Bundle.BundledItemsQuantity.Count ? (int)item.Bundle.BundledItemsQuantity[i] : 1;
						Grant(account, FindItem(item.Bundle.BundledItems[i]), quantity * count, granted);
					}
			}
			if (item.Consumable != null && item.Consumable.UsageCount != null)
			{
				int uses = (int)item.Consumable.UsageCount.Value * count;
				ItemInstance owned = account.Inventory.FirstOrDefault(i => i.ItemId == item.ItemId);
				if (owned != null)
				{
					owned.RemainingUses = (owned.RemainingUses ?? 0) + uses;
					granted.Add(owned);
					return;
				}
				granted.Add(NewInstance(account, item, uses));
				return;
			}
			for (int i = 0; i < count; i++)
				granted.Add(NewInstance(account, item, null));
		}

		static ItemInstance NewInstance(Account account, CatalogItem item, int? uses)
		{
			DateTime now = DateTime.UtcNow;
			var instance = new ItemInstance { ItemId = item.ItemId, ItemClass = item.ItemClass, DisplayName = item.DisplayName, RemainingUses = uses, PurchaseDate = now };
			if (item.Consumable != null && item.Consumable.UsagePeriod != null)
				instance.Expiration = now.AddSeconds(item.Consumable.UsagePeriod.Value);
			account.Inventory.Add(instance);
			return instance;
		}

		public GetCatalogItemsResult GetCatalogItems(string ticket, GetCatalogItemsRequest request)
		{
			Player(ticket);
			return new GetCatalogItemsResult { Catalog = Copy(TitleData.Catalog) };
		}

		public GetTitleNewsResult GetTitleNews(string ticket, GetTitleNewsRequest request)
		{
			Player(ticket);
			return new GetTitleNewsResult { News = Copy(TitleData.News) };
		}

		public PurchaseItemResult PurchaseItem(string ticket, PurchaseItemRequest request)
		{
			Account account = Player(ticket);
			CatalogItem item = FindItem(request.ItemId);
			uint price;
			if (item.VirtualCurrencyPrices == null || request.VirtualCurrency == null || !item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out price))
				throw new ServerError(PlayFabErrorCode.WrongVirtualCurrency, "Item " + item.ItemId + " is not sold for " + request.VirtualCurrency + ".");
			if (request.Price != price)
				throw new ServerError(PlayFabErrorCode.WrongPrice, "Item " + item.ItemId + " costs " + price + " " + request.VirtualCurrency + ".");
			int balance = Balance(account, request.VirtualCurrency);
			if (balance < price)
				throw new ServerError(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: " + balance + " " + request.VirtualCurrency + ".");
			account.VirtualCurrency[request.VirtualCurrency] = balance - (int)price;
			var granted = new List<ItemInstance>();
			Grant(account, item, 1, granted);
			Save();
			return new PurchaseItemResult { Items = Copy(granted) };
		}

		public ConsumeItemResult ConsumeItem(string ticket, ConsumeItemRequest request)
		{
			Account account = Player(ticket);
			ItemInstance owned = account.Inventory.FirstOrDefault(i => i.ItemId == request.ItemId);
			if (owned == null)
				throw new ServerError(PlayFabErrorCode.ItemNotFound, "The player has no " + request.ItemId + ".");
			if (owned.RemainingUses == null || owned.RemainingUses.Value < request.ConsumeCount)
				throw new ServerError(PlayFabErrorCode.NoRemainingUses, "Item " + request.ItemId + " has " + (owned.RemainingUses ?? 0) + " uses left.");
			owned.RemainingUses -= request.ConsumeCount;
			if (owned.RemainingUses == 0)
				account.Inventory.Remove(owned);
			Save();
			return new ConsumeItemResult { RemainingUses = owned.RemainingUses.Value };
		}

		public GetUserInventoryResult GetUserInventory(string ticket, GetUserInventoryRequest request)
		{
			Account account = Player(ticket);
			var currencies = new Dictionary<string, int>();
			foreach (string code in TitleData.VirtualCurrencies)
				currencies[code] = Balance(account, code);
			return new GetUserInventoryResult { Inventory = Copy(account.Inventory), VirtualCurrency = currencies };
		}

		// A receipt is good only if the billing service issued it for a paid purchase; the product it names is granted.
		public ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(string ticket, ValidateGooglePlayPurchaseRequest request)
		{
			Account account = Player(ticket);
			string productId = null;
			try
			{
				using (JsonDocument receipt = JsonDocument.Parse(request.ReceiptJson ?? ""))
				{
					JsonElement id;
					if (receipt.RootElement.ValueKind == JsonValueKind.Object && receipt.RootElement.TryGetProperty("productId", out id))
						productId = id.GetString();
				}
			}
			catch (JsonException)
			{
			}
			if (productId == null)
				throw new ServerError(PlayFabErrorCode.InvalidReceipt, "The receipt is not a Google Play purchase receipt.");
			if (!Soomla.Store.Billing.IsIssued(request.ReceiptJson, request.Signature))
				throw new ServerError(PlayFabErrorCode.ReceiptRejected, "Google Play did not confirm this receipt.");
			if (state.UsedReceipts.Contains(request.ReceiptJson))
				throw new ServerError(PlayFabErrorCode.ReceiptAlreadyUsed, "This receipt has already been used.");
			Grant(account, FindItem(productId), 1, new List<ItemInstance>());
			state.UsedReceipts.Add(request.ReceiptJson);
			Save();
			return new ValidateGooglePlayPurchaseResult();
		}

		// User data

		public UpdateUserDataResult UpdateUserData(string ticket, UpdateUserDataRequest request)
		{
			Account account = Player(ticket);
			if (request.Data != null)
				foreach (KeyValuePair<string, string> pair in request.Data)
				{
					if (pair.Value == null)
						account.Data.Remove(pair.Key);
					else
						account.Data[pair.Key] = pair.Value;
				}
			Save();
			return new UpdateUserDataResult();
		}

		public GetUserDataResult GetUserData(string ticket, GetUserDataRequest request)
		{
			Account account = Player(ticket);
			var data = new Dictionary<string, UserDataRecord>();
			foreach (KeyValuePair<string, string> pair in account.Data)
				if (request.Keys == null || request.Keys.Contains(pair.Key))
					data[pair.Key] = new UserDataRecord { Value = pair.Value };
			return new GetUserDataResult { Data = data };
		}
	}
}
