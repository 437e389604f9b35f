using System.Collections.Generic;
using System.Linq;
using Codex;
using TMPro;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GuardianTests
{
	static ScreenManager SM { get { return SingletonBase<ScreenManager>.Instance; } }
	static GameObject Load(string name) { return Resources.Load<GameObject>("Scenes/" + name); }
	static GameObject New(string name) { return (GameObject)Object.Instantiate(Load(name), SM.canvasObject.transform, false); }
	static T Get<T>(GameObject go, string path) { return go.Child(path).GetComponent<T>(); }
	static string Text(GameObject go, string path) { return Get<Text>(go, path).text; }
	static bool On(GameObject go, string path) { return go.Child(path).activeSelf; }
	static void Click(GameObject go, string path = "") { (path == "" ? go : go.Child(path)).GetComponent<Button>().onClick.Invoke(); }
	static GameObject Dialog<T>() where T : Component { EngineHost.Step(0.5f); var d = Object.FindObjectOfType<T>(); return d ? d.gameObject : null; }
	static string Ids(IEnumerable<PlayerGuardianInfo> gs) { return string.Join(",", gs.Select(g => g == null ? "" : g.uniqueId).ToArray()); }

	// Screens open by a Screensetting key, as in the game.
	static ScreenBase Push(int key, string prefab, object arg)
	{
		DATAPOOL.ROOT.Screensetting[key + ""] = new Datapool.Staticdata.Screensetting { ID = key, screen_key = key, prefab = "Scenes/" + prefab };
		SM.PushScreen(key, arg).Subscribe();
		return SM.CurrentScreen;
	}

	static string Cells(GameObject d, string layout, System.Func<GameObject, string> f)
	{
		return string.Join("|", d.Child(layout).Children().Where(c => c.activeSelf).Select(f).ToArray());
	}

	[Fact]
	public void DetailAbilitiesAndPersonalityChange()
	{
		TestHost.Start();
		var g = DATAPOOL.ROOT.guardians.First(x => x.uniqueId == "g1"); // level 10, reborn 1
		int before = g.PersonalId;
		var d = New("Detail");
		for (int i = 0; i < 3; i++) d.Child("C").Add(Load("AbiCell"));
		d.GetComponent<DetailStatusView>().SetData(g, new bool[3]);
		d.GetComponent<DetailAbilityView>().SetData(g, new bool[4]);
		d.GetComponent<DetailTypeView>().SetData(g, false);

		System.Func<GameObject, string> abi = c => Get<TextMeshProUGUI>(c, "N").text + Get<Image>(c, "T").enabled + (On(c, "U") ? Text(c, "U") : c.Child("C").Children().Count() + "");
		Assert.Equal("ブレイズバーストTrue3|HPアップTrue0", Cells(d, "C", abi));
		Assert.Equal("ファイアショットFalse1|ヒールFalse2|アタックアップFalseLv.15で習得", Cells(d, "B", abi));

		// Open up to reborn 1; a locked tap opens nothing.
		var cells = d.Child("T").Children().ToArray();
		Assert.Equal("|2|3", Cells(d, "T", c => On(c, "U") ? Text(c, "U") : ""));
		Click(cells[1], "B");
		Assert.Null(Dialog<PersonalChangeDialog>());

		var after = cells[0].GetComponent<DetailTypeCell>().PBonus;
		Click(cells[0], "B");
		var dialog = Dialog<PersonalChangeDialog>();
		Assert.Equal(after.name, Text(dialog, "Window/AfterName"));
		Click(dialog, "Window/OkButton");
		Assert.True(TestHost.StepUntil(() => Get<TextMeshProUGUI>(d, "N").text == after.name, 2));
		Assert.Equal(after.ID, DATAPOOL.ROOT.guardians.First(x => x.uniqueId == "g1").PersonalId);
		Assert.Equal(before, cells[0].GetComponent<DetailTypeCell>().PBonus.ID);
		Click(cells[0], "B"); // the next dialog starts from the new personality
		Assert.Equal(after.name, Text(Dialog<PersonalChangeDialog>(), "Window/BeforeName"));
	}

	[Fact]
	public void AreaDetailEnemiesQuestMarksClose()
	{
		TestHost.Start();
		SM.ShowDialog(Load("Area"), DATAPOOL.ROOT.Arealist.findById(1)).Subscribe();
		var d = Dialog<AreaDetailDialog>();
		Assert.Equal("icon_101False|icon_102True|icon_3False", Cells(d, "L", c => c.GetComponent<Image>().sprite.name + On(c, "Q")));
		Click(d, "X");
		EngineHost.Step();
		Assert.True(d == null);
	}

	[Fact]
	public void OrbCellRedWhenShortOpensPieceInfo()
	{
		TestHost.Start();
		var few = New("Orb");
		var enough = New("Orb");
		few.GetComponent<EvoOrbCell>().SetDataAsync(1001, 5, 3).Subscribe();
		enough.GetComponent<EvoOrbCell>().SetDataAsync(1002, 2, 3).Subscribe();
		EngineHost.Step(0.5f);
		Assert.Equal("火のオーブ 3/5 icon_1001", Text(few, "N") + " " + Text(few, "H") + Text(few, "W") + " " + few.GetComponent<Image>().sprite.name);
		Assert.Equal(Color.red, Get<Text>(few, "W").color);
		Assert.NotEqual(Color.red, Get<Text>(enough, "W").color);

		Click(few);
		var info = Dialog<CommonDialog>();
		Assert.Equal("進化に必要なオーブです。", Text(info, "Message"));
		Click(info, "CloseButton");
		EngineHost.Step();
		Assert.True(info == null);
	}

	[Fact]
	public void DeckPickLeaderRuleThenSaveAndBack()
	{
		TestHost.Start();
		ObservableJRpc.GuardianSetformation(1).Subscribe(); // deck 2 in use: the rule reads deck 1
		var deck = (GuardianDeckScreen)Push(901, "Deck", 0);
		EngineHost.Step(0.5f);
		var f = DATAPOOL.ROOT.userdata.formation[0];
		int col = System.Array.IndexOf(f, "");
		var list = (GuardianDeckListScreen)Push(902, "DeckList", null);
		list.deckIndex = 1;
		list.columnIndex = col + 1;
		list.deckScreen = deck;
		EngineHost.Step(0.5f);
		var cells = list.GetComponentsInChildren<GuardianCellController>();

		Click(cells.First(c => c.GuardianInfo.uniqueId == f[0]).gameObject); // the leader
		var rule = Dialog<CommonDialog>();
		Assert.Equal("リーダーを外すことはできません。", Text(rule, "Message"));
		Click(rule, "CenterButton");
		Assert.Null(Dialog<CommonDialog>());
		Assert.Equal("", UserData.formation[col]);

		// Another guardian: saved, back, the deck screen redraws.
		var pick = cells.First(c => !On(c.gameObject, "D"));
		list.columnIndex = 2;
		Click(pick.gameObject);
		Assert.True(TestHost.StepUntil(() => Text(deck.gameObject, "1") == pick.GuardianInfo.Level + "", 2));
		Assert.Equal(pick.GuardianInfo.uniqueId, UserData.formation[1]);
		Assert.Same(deck, SM.CurrentScreen);
	}

	[Fact]
	public void SinglePlayPagesColumnsAiAndStart()
	{
		TestHost.Start();
		DATAPOOL.ROOT.stageId = 1;
		var s = (SinglePlayDeckSelectScreen)Push(903, "SinglePlay", 1);
		var h = DATAPOOL.ROOT.helpers[0];
		s.SetHelper(h.gd, h.gd, h);
		EngineHost.Step(1f);
		var go = s.gameObject;
		var cols = go.GetComponentsInChildren<GuardianDeckCell2>();
		System.Action<int> AssertPage = page =>
		{
			var deck = UserData.getDeck(page + 1).Take(3);
			Assert.Equal((page + 1) + "" + (page > 0) + (page < 4) + "g_page1" + deck.All(g => g != null) + Ids(deck) + ",h1",
				Text(go, "I") + On(go, "L") + On(go, "R") + Get<Image>(go, "P/" + page).sprite.name + go.Child("Go").GetComponent<Button>().interactable
				+ Ids(cols.Skip(page * 4).Take(4).Select(c => c.Guardian)) + Ids(cols.Where(c => c.Guardian != null && On(c.gameObject, "L")).Select(c => c.Guardian)));
		};
		AssertPage(1);
		var snap = Get<ScrollRectSnap>(go, "S").hIndex;
		snap.Value = 4;
		EngineHost.Step(0.5f);
		AssertPage(4);

		// An AI slot change reaches that slot on every page.
		Click(go, "Au");
		Click(go, "AIWindow/0");
		Assert.True(On(cols[19].gameObject, "A"));
		Assert.All(cols.Where((c, i) => i % 4 == 0), c => Assert.Equal("aichat_icon2", Get<Image>(c.gameObject, "A").sprite.name));

		Click(go, "D");
		EngineHost.Step(0.5f);
		Assert.Equal("24 4", SM.CurrentScreen.setting.screen_key + " " + SM.CurrentScreen.Argument);
		SM.OnBackPressed();
		snap.Value = 0;
		EngineHost.Step(0.5f);
		AssertPage(0);
		Assert.Equal(4, go.GetComponentsInChildren<Camera>().Select(c => c.targetTexture).Where(t => t != null).Distinct().Count());

		Click(go, "Go");
		Assert.True(TestHost.StepUntil(() => SM.CurrentScreen && SM.CurrentScreen.Argument is GameInitializeData, 3));
		var arg = (GameInitializeData)SM.CurrentScreen.Argument;
		Assert.Equal("10single1", SM.CurrentScreen.setting.screen_key + arg.roomId + arg.stageId);
		Assert.True(PhotonNetwork.offlineMode);
	}
}
