/*
 * Checks what the status bar shows against player data edited directly in the data pool. Each test
 * boots a fresh host in the constructor. Bar builds the prefab under the screen canvas and steps
 * 0.1 s so it draws, and later steps let its refresh, count-up effects and dialogs run. Part and
 * Text read children by path from the bar kept in the field.
 */
using System.Linq;
using Codex;
using Codex.Api;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using DATAPOOL = Datapool.DATAPOOL;
using Effect = Codex.CountUp.STATUS_UPDATE_EFFECT;
using static ShopTests;

public class StatusBarTests
{
	public StatusBarTests()
	{
		TestHost.Start();
	}

	/// <summary>
	/// Green is the stamina count's colour at or above max, and Grey is the Skill button's tint
	/// while locked.
	/// </summary>
	static readonly Color Green = new Color32(109, 239, 130, 255), Grey = new Color32(76, 76, 76, 255);
	StatusBarController bar;

	StatusBarController Bar()
	{
		bar = Object.Instantiate(Resources.Load<GameObject>("Scenes/StatusBar"), ScreenManager.Instance.canvasObject.transform).GetComponent<StatusBarController>();
		EngineHost.Step(0.1f);
		return bar;
	}

	T Part<T>(string path) where T : Component
	{
		return bar.transform.Find(path).GetComponent<T>();
	}

	string Text(string path)
	{
		return Part<Text>(path).text;
	}

	[Fact]
	public void StartShowsStaminaCountdownsRankSkillPointsAndCoins()
	{
		var ud = DATAPOOL.ROOT.userdata;
		ud.ap = new ap_t { current = 57, max = 60, timeleft = 45, interval = 180 };
		ud.rank = 3;
		ud.exp = 250;
		ud.skill_point = 120;
		Bar();
		// With 57 of 60 and 45 s left, full needs 45 + 2 × 180 = 405 s, shown as 06:45, and the
		// gauge is 57/60 = 0.95. Exp 250 at rank 3 fills 50/150 with 100 remaining.
		Assert.Equal(new[] { "57", "/60", "00:45", "06:45", "3", "100", "99", UserData.Coin().ToString() },
			new[] { "Cur", "Max", "AtNext", "AtFull", "CurRank", "RemExp", "Skill/Text", "CoinNum" }.Select(Text).ToArray());
		Assert.Equal(0.95f, Part<Image>("Stamina/gauge").fillAmount, 3);
		Assert.Equal(50 / 150f, Part<Image>("Rank/gauge").fillAmount, 3);
		Assert.Equal(Color.white, Part<Text>("Cur").color);
		Assert.True(Part<Image>("Skill/Waku").gameObject.activeSelf);
		Assert.Equal(Color.white, Part<Button>("Skill").image.color);
		Part<Button>("Swap").onClick.Invoke();
		Assert.False(Part<Text>("AtNext").gameObject.activeSelf);
		Assert.True(Part<Text>("AtFull").gameObject.activeSelf);
		// With one second left, the next step adds a point and restarts the countdown at the 180 s
		// interval.
		ud.ap.timeleft = 1;
		EngineHost.Step(1f);
		Assert.Equal(new[] { "58", "03:00", "03:00" }, new[] { "Cur", "AtNext", "AtFull" }.Select(Text).ToArray());

		// Above max the count turns green and both countdowns hide, and rank 1 locks Skill, so
		// pressing it opens no screen.
		ud.ap.current = 65;
		ud.rank = 1;
		ud.skill_point = 0;
		EngineHost.Step(1f);
		Assert.Equal(Green, Part<Text>("Cur").color);
		Assert.False(Part<Text>("AtNext").gameObject.activeSelf || Part<Text>("AtFull").gameObject.activeSelf);
		Assert.False(Part<Image>("Skill/Waku").gameObject.activeSelf);
		Assert.False(Part<Button>("Skill").interactable);
		Assert.Equal(Grey, Part<Button>("Skill").image.color);
		Part<Button>("Skill").onClick.Invoke();
		EngineHost.Step(0.3f);
		Assert.Null(ScreenManager.Instance.CurrentScreen);

		// Skill points stay 0, so the rank change alone unlocks the button.
		ud.rank = 2;
		EngineHost.Step(1f);
		Part<Button>("Skill").onClick.Invoke();
		EngineHost.Step(0.3f);
		Assert.Equal("Skill", ScreenManager.Instance.CurrentScreen.name);
	}

	[Fact]
	public void RecoveryButtonBuysStaminaWithCoinsAndCountsItUp()
	{
		var ap = DATAPOOL.ROOT.userdata.ap;
		// A full 180 s interval is left, so no natural point arrives within the 3 s stepped below,
		// and reaching max must come from the purchase.
		ap.current = ap.max - 10;
		ap.timeleft = ap.interval;
		int coins = UserData.Coin();
		Bar();
		Part<Button>("Recovery").onClick.Invoke();
		EngineHost.Step(0.3f);
		Assert.Equal(new[] { "5", coins.ToString() }, new[] { "CoinUse", "HaveCoin" }.Select(n => Top().Find("Window/" + n).GetComponent<Text>().text).ToArray());
		Press("Window/OkButton");
		Assert.Equal("スタミナが回復しました。", Say());
		Assert.Equal(coins - 5, UserData.Coin());
		Assert.Equal((coins - 5).ToString(), Text("CoinNum"));
		EngineHost.Step(3f);
		Assert.Equal(ap.max.ToString(), Text("Cur"));
		Assert.Equal(Green, Part<Text>("Cur").color);
	}

	[Fact]
	public void RankCountUpAcrossTenIsReportedToFox()
	{
		Bar();
		bool done = false;
		int coins = UserData.Coin();
		// The exp count-up from 1500 to 2500 ends at rank 11, with the gauge at 100/600 and 500
		// remaining. Coins count up by 50 alongside, and done is set once the whole effect
		// completes.
		bar.UpdateEffect(new[] { new CountUp.CountUpSetting(1500, 2500, Effect.RANK), new CountUp.CountUpSetting(coins - 50, coins, Effect.COIN) })
			.Subscribe(_ => done = true);
		Assert.True(TestHost.StepUntil(() => done));
		Assert.Equal(new[] { "11", "500", coins.ToString() }, new[] { "CurRank", "RemExp", "CoinNum" }.Select(Text).ToArray());
		Assert.Equal(100 / 600f, Part<Image>("Rank/gauge").fillAmount, 3);
		Assert.Contains(196, SePlayer.Instance.Played);
		// The call is made directly with ranks 10 and 11, and the plugin's recorded events must be
		// exactly that one string.
		FoxSDKManager.Instance.ReachPlayerRank(10, 11);
		Assert.Equal(new[] { "ltv 8601" }, FoxPlugin.sentEvents.ToArray());
	}
}
