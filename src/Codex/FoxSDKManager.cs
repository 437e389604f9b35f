/*
 * Singleton wrapper that forwards conversion, session, lifetime-value and purchase events to
 * FoxPlugin, logging most calls as warnings first. The LTV constants are event IDs passed to
 * SendLtv. ReachPlayerRank decides when the rank-10 event fires, and SendLtvPurchase registers
 * sku, currency and price through addParameter before sending its LTV event.
 */
using UnityEngine;
using Codex;

namespace Codex
{
public class FoxSDKManager : SingletonBase<FoxSDKManager>
{
   // ユーザー動向調査LTVイベントのID(収集sheet参照)
    public const int LTV_TUTORIAL_COMPLETED   = 8599; // 初回起動でチュートリアル終了
    public const int LTV_PURCHASE_SUCCESS     = 8600; // 課金をしたタイミング(最初に課金をした、1回目のみ)
    public const int LTV_REACH_RANK_10        = 8601; // ユーザーランクが10に到着した

	void Start()
	{

	}

	public void SendConversion()
	{
		Debug.LogWarning("FoxSDKManager::SendConversion()");
		FoxPlugin.sendConversion ("default");
	}

	public void SendStartSession()
	{
		Debug.LogWarning("FoxSDKManager::SendStartSession()");
		FoxPlugin.sendStartSession ();
	}

	public void SendLtv(int ltvId)
	{
		Debug.LogWarning("FoxSDKManager::SendLtv() ltvId = " + ltvId);
		FoxPlugin.sendLtv (ltvId);
	}

	/// <summary>
	/// Sends the ltv purchase.
	/// </summary>
	/// <param name="ltvId">Ltv identifier.</param>
	/// <param name="sku">Sku.</param>
	/// <param name="currency">Currency.</param>
	/// <param name="price">Price.</param>
	public void SendLtvPurchase(int ltvId, string sku, string currency, string price)
	{
		// All three parameters are added before sendLtv is called for ltvId.
		FoxPlugin.addParameter("_sku",sku);
		FoxPlugin.addParameter("_currency", currency);
		FoxPlugin.addParameter ("_price", price);
		FoxPlugin.sendLtv (ltvId);
	}

    /// <summary>
    /// Players the rank of the reach.
    /// </summary>
    /// <param name="before">Before.</param>
    /// <param name="after">After.</param>
    public void ReachPlayerRank(int before, int after)
    {
        // Fires only when this change crosses 10: 9 to 10 or 7 to 12 sends LTV_REACH_RANK_10,
        // while 10 to 11 or 8 to 9 does not, so later rank-ups past 10 do not resend it.
        if (before < 10 && 10 <= after)
        {
            SendLtv(LTV_REACH_RANK_10);
        }
    }



	// Event
	public void SendEventPurchase(string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
	// The first three arguments are fixed as "purchase", null and null; the remaining values are
	// passed straight through.
	FoxPlugin.sendEventPurchase("purchase", null, null,orderId, sku, itemName, price, quantity, currency);
	}
		
	public void SetRemoteNotifications()
	{
			
	}

}
}
