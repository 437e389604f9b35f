/*
 * Tests the shop helpers: the monthly charge limit by birth month, the coin shop's age check and
 * guardian consent, stamina heal refusals, sale periods and the item cell's purchase flow. The
 * constructor restarts the host for each test and fixes the server time, since ages and consent
 * are worked out from it. Top, Say and Press act on the last child of the canvas's Dialog layer,
 * which is the dialog shown on top.
 */
using Codex;
using Codex.Api;
using Codex.shop;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using DATAPOOL = Datapool.DATAPOOL;

public class ShopTests
{
	/// <summary>
	/// Passed to every shop opener as its invoker.
	/// </summary>
	readonly GameObject invoker;

	public ShopTests()
	{
		TestHost.Start();
		invoker = new GameObject("invoker");
		DATAPOOL.ROOT.userdata.ap.nowtime = 1715000000; // 2024-05-06, server time
	}

	internal static Transform Top()
	{
		var layer = ScreenManager.Instance.canvasObject.transform.Find("Dialog");
		// Null when no dialog is open, which tests use to check that everything closed.
		return layer.childCount == 0 ? null : layer.GetChild(layer.childCount - 1);
	}

	internal static string Say()
	{
		return Top().Find("Message").GetComponent<Text>().text;
	}

	internal static void Press(string button)
	{
		Top().Find(button).GetComponent<Button>().onClick.Invoke();
		EngineHost.Step(0.3f);
	}

	/// <summary>
	/// Sets the birth month and reads the resulting limit in one step.
	/// </summary>
	static int Limit(string birth)
	{
		DATAPOOL.ROOT.people_get.birthYearMonth = birth;
		return ShopExtensions.CurrentMonthChargeUpperLimit;
	}

	[Fact]
	public void MonthlyLimitAndMinorFollowTheAgeAtServerTime()
	{
		DATAPOOL.ROOT.people_get = new people_get_t { chargeMoneyThisMonth = 1200 };
		// One month apart changes the bracket: "2008-05" gives 5000 and "2008-04" gives 30000.
		Assert.Equal(5000, Limit("2008-05"));
		// The text shows this month's charge against the limit, both with thousands separators.
		Assert.Equal("￥1,200/上限額￥5,000", ShopExtensions.MaximumPrice);
		Assert.Equal(30000, Limit("2008-04"));
		Assert.True(ShopExtensions.IsMinorAge("2004-05"));
		// "2004-04" has no limit (-1) and an empty price text, and so does the malformed
		// "2008/05".
		Assert.Equal(-1, Limit("2004-04"));
		Assert.Equal("", ShopExtensions.MaximumPrice);
		Assert.Equal(-1, Limit("2008/05"));
		ApplicationManager.IsJpApp = false;
		// Outside the Japanese app, no birth month counts as minor.
		Assert.False(ShopExtensions.IsMinorAge("2008-05"));
	}

	[Fact]
	public void CoinShopAsksAgeThenGuardianConsentForADay()
	{
		ShopExtensions.OpenShopScreen(invoker);
		EngineHost.Step(0.3f);
		Assert.Equal("Shop", ScreenManager.Instance.CurrentScreen.name);
		DATAPOOL.ROOT.people_get = new people_get_t();
		ShopExtensions.OpenCoinShopScreen(invoker, 15);
		EngineHost.Step(0.3f);
		// Without a birth month, the age check dialog comes first.
		Assert.Equal("AgeCheckDialog", Top().name);
		ScreenManager.Instance.CloseDialog(true);

		DATAPOOL.ROOT.people_get.birthYearMonth = "2010-01";
		ShopExtensions.OpenCoinShopScreen(invoker, 15);
		EngineHost.Step(0.3f);
		Assert.StartsWith("未成年", Say());
		// Left declines consent: a notice follows, and closing it leaves consent still required.
		Press("LeftButton");
		Assert.Equal("保護者の同意を得てからご購入ください。", Say());
		Press("CenterButton");
		Assert.Null(Top());
		Assert.True(ShopExtensions.NeedGuardianPermission());

		ShopExtensions.OpenCoinShopScreen(invoker, 15);
		EngineHost.Step(0.3f);
		// Right gives consent: the bonus shop opens, and the consent is stored so the next
		// openings skip the dialogs.
		Press("RightButton");
		Assert.Equal("BonusShop", ScreenManager.Instance.CurrentScreen.name);
		Assert.False(ShopExtensions.NeedGuardianPermission());
		Assert.Null(Top());
		ShopExtensions.OpenShopScreen(invoker);
		EngineHost.Step(0.3f);
		ShopExtensions.OpenCoinShopScreen(invoker, 15);
		EngineHost.Step(0.3f);
		Assert.Null(Top());
		Assert.Equal("BonusShop", ScreenManager.Instance.CurrentScreen.name);

		// Consent from a day ago is required again, and an unparseable stamp is required again and
		// cleared.
		PlayerPrefsData.GuardianPermissionTimeStamp = System.DateTime.Now.AddDays(-1).ToString();
		Assert.True(ShopExtensions.NeedGuardianPermission());
		PlayerPrefsData.GuardianPermissionTimeStamp = "later";
		Assert.True(ShopExtensions.NeedGuardianPermission());
		Assert.Equal("", PlayerPrefsData.GuardianPermissionTimeStamp);
	}

	[Fact]
	public void StaminaHealWhenFullOrShortOfCoinsOnlyTells()
	{
		var ap = DATAPOOL.ROOT.userdata.ap;
		ap.current = ap.max;
		// Full stamina only shows a notice and closes.
		ShopExtensions.StaminaHealSeqence(null, invoker, 15);
		EngineHost.Step(0.3f);
		Assert.Equal("スタミナは満タンです。", Say());
		Press("CenterButton");
		Assert.Null(Top());

		ap.current = ap.max - 1;
		ap.timeleft = ap.interval;
		DATAPOOL.ROOT.userdata.coin_paid = 0;
		DATAPOOL.ROOT.userdata.coin_free = 4;
		ShopExtensions.StaminaHealSeqence(null, invoker, 15);
		EngineHost.Step(0.3f);
		Press("Window/CancelButton");
		Assert.Null(Top());
		ShopExtensions.StaminaHealSeqence(null, invoker, 15);
		EngineHost.Step(0.3f);
		// With 4 coins, OK only offers to buy coins, leaving stamina and coins unchanged.
		Press("Window/OkButton");
		Assert.Equal("コインが足りません。\nコインを購入しますか？", Say());
		Assert.Equal(ap.max - 1, DATAPOOL.ROOT.userdata.ap.current);
		Assert.Equal(4, UserData.Coin());
	}

	[Fact]
	public void SalePeriodAndPackLookupFollowTheData()
	{
		Assert.True(ShopExtensions.IsInSalePeriod(ShopExtensions.getShop_sell(11)));
		Assert.True(ShopExtensions.IsInSalePeriod(ShopExtensions.getShop_sell(31)));
		Assert.False(ShopExtensions.IsInSalePeriod(ShopExtensions.getShop_sell(32)));
		// Function 10 maps to entry 31 in the Japanese app and 32 elsewhere.
		Assert.Equal(31, ShopExtensions.getShop_sell_ByFunctionId(10).ID);
		ApplicationManager.IsJpApp = false;
		Assert.Equal(32, ShopExtensions.getShop_sell_ByFunctionId(10).ID);
	}

	[Fact]
	public void ItemRowBuysOnlyWhatTheStorePaid()
	{
		var cell = Object.Instantiate(Resources.Load<GameObject>("Scenes/ShopItemCell"), ScreenManager.Instance.canvasObject.transform).GetComponent<ShopItemCell>();
		cell.CreateAsObservable(ShopExtensions.getShop_sell(31), "480", new GameObject("b")).Subscribe();
		EngineHost.Step(0.3f);
		System.Func<string, string> text = n => cell.transform.Find(n).GetComponent<Text>().text;
		var icon = cell.transform.Find("Icon").GetComponent<Image>();
		Assert.Equal(new[] { "マンスリーパス", "30日間ボーナスを受け取れます。", "480" }, new[] { text("Name"), text("Detail"), text("Price") });
		Assert.Equal("item_pass", icon.sprite.name);
		Assert.True(icon.enabled);
		Assert.NotNull(cell.transform.Find("Badge"));

		var buy = cell.transform.Find("Buy").GetComponent<Button>();
		buy.onClick.Invoke();
		// A purchase shows the connecting state; with no paid answer from the store it ends
		// without any dialog.
		Assert.True(ScreenManager.Instance.IsConnecting);
		EngineHost.Step(0.6f);
		Assert.False(ScreenManager.Instance.IsConnecting);
		Assert.Null(Top());

		Billing.BillingStore.AnswerNextPurchasePaid("pack_pass");
		buy.onClick.Invoke();
		EngineHost.Step(0.3f);
		Assert.Equal("PackPurchaseResultDialog", Top().name);
		// The result dialog gets the very sell entry that was bought as its argument.
		Assert.Same(ShopExtensions.getShop_sell(31), Top().GetComponent<ScreenBase>().Argument);
		var coins = Object.Instantiate(Resources.Load<GameObject>("Scenes/ShopItemCell"), cell.transform.parent).GetComponent<ShopItemCell>();
		coins.CreateAsObservable(ShopExtensions.getShop_sell(21), "120").Subscribe();
		EngineHost.Step(0.3f);
		Billing.BillingStore.AnswerNextPurchasePaid("coin_100");
		coins.transform.Find("Buy").GetComponent<Button>().onClick.Invoke();
		EngineHost.Step(0.3f);
		// A coin purchase adds no second dialog on the layer.
		Assert.Equal(1, Top().parent.childCount);

		ApplicationManager.IsJpApp = false;
		cell.CreateAsObservable(ShopExtensions.getShop_sell(32), "1.99").Subscribe();
		EngineHost.Step(0.3f);
		// The non-Japanese price "1.99" is displayed as "1 . 99".
		Assert.Equal("1 . 99", text("Price"));
	}
}
