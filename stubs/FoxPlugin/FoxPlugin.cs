// Stand-in for the F.O.X attribution SDK (FoxPlugin): records and logs each event instead of sending it.
using System.Collections.Generic;
using UnityEngine;

public static class FoxPlugin
{
	/// <summary>Every event sent, as "name arg1 arg2 ..." (an LTV carries the parameters added before it).</summary>
	public static readonly List<string> sentEvents = new List<string>();
	static readonly List<string> parameters = new List<string>();

	static FoxPlugin()
	{
		EngineHost.Resetting += () => { sentEvents.Clear(); parameters.Clear(); };
	}

	static void Record(string e)
	{
		sentEvents.Add(e);
		Debug.Log("FoxPlugin: " + e);
	}

	public static void sendConversion(string url)
	{
		Record("conversion " + url);
	}

	public static void sendStartSession()
	{
		Record("startSession");
	}

	public static void addParameter(string name, string value)
	{
		parameters.Add(name + "=" + value);
	}

	public static void sendLtv(int ltvId)
	{
		parameters.Insert(0, "ltv " + ltvId);
		Record(string.Join(" ", parameters.ToArray()));
		parameters.Clear();
	}

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
		Record(string.Join(" ", new[] { eventName, action, label, orderId, sku, itemName, price.ToString(), quantity.ToString(), currency }));
	}
}
