// Stand-in for the platform store billing behind PurchaseManager: every purchase answers unpaid,
// except one a test has marked paid through BillingStore.AnswerNextPurchasePaid.
using System;
using System.Collections.Generic;

namespace Billing
{
	/// <summary>The store's detail of one product.</summary>
	public class StoreProduct
	{
		public string productId;
	}

	public class StoreReceipt
	{
		public string productId;
		public string orderId;
		public bool paid;
	}

	public static class BillingStore
	{
		static readonly List<string> paidNext = new List<string>();

		static BillingStore()
		{
			UnityEngine.EngineHost.Resetting += paidNext.Clear;
		}

		/// <summary>For tests only: the next purchase of productId answers paid.</summary>
		internal static void AnswerNextPurchasePaid(string productId)
		{
			paidNext.Add(productId);
		}

		public static StoreProduct GetProduct(string productId)
		{
			return new StoreProduct { productId = productId };
		}

		public static StoreReceipt Purchase(string productId)
		{
			var paid = paidNext.Remove(productId);
			return new StoreReceipt { productId = productId, paid = paid, orderId = paid ? Guid.NewGuid().ToString("N") : null };
		}
	}
}
