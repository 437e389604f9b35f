using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Billing;
using UniRx;
using UnityEngine;
using DATAPOOL = Datapool.DATAPOOL;

namespace Codex.shop
{
	/// <summary>
	/// Runs store purchases through the billing store and reports each result.
	/// </summary>
	public class PurchaseManager : SingletonBase<PurchaseManager>
	{
		public enum PurchaseResult
		{
			OK,
			CANCEL,
		}

		public class ProductDetail
		{
			public string ProductId;
			public StoreProduct StoreDetail;
		}

		readonly Subject<PurchaseResult> onCompletePurchase = new Subject<PurchaseResult>();
		List<ProductDetail> productDetailList;

		/// <summary>The store's detail of every product sold in Shop_sell, asked once.</summary>
		public List<ProductDetail> ProductDetailList
		{
			get
			{
				if (productDetailList == null)
				{
					productDetailList = DATAPOOL.ROOT.Shop_sell.Values
						.Select(s => s.product_id)
						.Where(id => !string.IsNullOrEmpty(id))
						.Distinct()
						.Select(id => new ProductDetail { ProductId = id, StoreDetail = BillingStore.GetProduct(id) })
						.ToList();
				}
				return productDetailList;
			}
		}

		public IObservable<PurchaseResult> OnCompletePurchaseObservable()
		{
			return onCompletePurchase;
		}

		/// <summary>
		/// Buys productId in the store (the store answers on the next frame) and emits OK when it
		/// was paid, CANCEL otherwise; hideConnecting ends the connecting overlay first.
		/// </summary>
		public IEnumerator StartPurchaseItem(string productId, StoreProduct storeDetail, bool hideConnecting)
		{
			yield return null;
			var receipt = BillingStore.Purchase(productId);
			Debug.Log("PurchaseManager: " + productId + (receipt.paid ? " paid, order " + receipt.orderId : " not paid"));
			if (hideConnecting)
			{
				SingletonBase<ScreenManager>.Instance.HideConnecting();
			}
			onCompletePurchase.OnNext(receipt.paid ? PurchaseResult.OK : PurchaseResult.CANCEL);
		}
	}
}
