// Stand-in for the Google Play billing service behind Soomla: it answers unpaid. Only a test's own call sets Paid;
// a paid purchase gets a receipt, and the PlayFab stand-in accepts only receipts issued here.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public static class Billing
	{
		static readonly HashSet<string> issued = new HashSet<string>();

		// Set only by a test: purchases from now on are paid.
		public static bool Paid { get; set; }

		internal static KeyValuePair<string, string> Issue(string productId, string payload)
		{
			string orderId = Guid.NewGuid().ToString("N");
			string receipt = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\",\"developerPayload\":\"" + payload + "\",\"purchaseToken\":\"" + orderId + "\"}";
			string signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
			issued.Add(receipt + "\n" + signature);
			return new KeyValuePair<string, string>(receipt, signature);
		}

		internal static bool IsIssued(string receiptJson, string signature)
		{
			return receiptJson != null && issued.Contains(receiptJson + "\n" + signature);
		}
	}
}
