/*
 * Tests the guardian screens from their prefabs: the detail views with ability rows and
 * personality change, the area detail dialog, the evolution orb cell, deck editing and single-play
 * deck selection. The helpers instantiate prefabs from Resources under the canvas, read children
 * by path, click buttons and wait half a second for a dialog of a given type. Cells joins a
 * description of each active child with "|", so one string checks a whole list, order included.
 * Server answers, such as the first failing personality change, come from the test host.
 */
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
	/// <summary>
	/// False keeps local layout, so the prefab sits in canvas space.
	/// </summary>
	static GameObject New(string name) { return (GameObject)Object.Instantiate(Load(name), SM.canvasObject.transform, false); }
	static T Get<T>(GameObject go, string path) { return go.Child(path).GetComponent<T>(); }
	static string Text(GameObject go, string path) { return Get<Text>(go, path).text; }
	static bool On(GameObject go, string path) { return go.Child(path).activeSelf; }
	static void Click(GameObject go, string path = "") { (path == "" ? go : go.Child(path)).GetComponent<Button>().onClick.Invoke(); }
	/// <summary>
	/// Unity's bool conversion treats a missing or destroyed component as false, so this returns
	/// null when no dialog of type T is open.
	/// </summary>
	static GameObject Dialog<T>() where T : Component { EngineHost.Step(0.5f); var d = Object.FindObjectOfType<T>(); return d ? d.gameObject : null; }
	/// <summary>
	/// Null entries become empty strings so that positions survive; for example g1, null, g2 gives
	/// "g1,,g2".
	/// </summary>
	static string Ids(IEnumerable<PlayerGuardianInfo> gs) { return string.Join(",", gs.Select(g => g == null ? "" : g.uniqueId).ToArray()); }

	static string Cells(GameObject d, string layout, System.Func<GameObject, string> f)
	{
		return string.Join("|", d.Child(layout).Children().Where(c => c.activeSelf).Select(f).ToArray());
	}

	[Fact]
	public void DetailAbilitiesAndPersonalityChange()
	{
		TestHost.Start();
		var g = DATAPOOL.ROOT.guardians.First(x => x.uniqueId == "g1"); // level 10, reborn 1
		var d = New("Detail");
		// Three cells are prepared, but only the active ones count, so the second assert sees just
		// two.
		for (int i = 0; i < 3; i++) d.Child("C").Add(Load("AbiCell"));
		d.GetComponent<DetailStatusView>().SetData(g, new bool[3]);
		d.GetComponent<DetailAbilityView>().SetData(g, new bool[4]);
		d.GetComponent<DetailTypeView>().SetData(DATAPOOL.ROOT.guardians.First(x => x.uniqueId == "g3"), false); // reborn 3: all open

		// The description is the name, whether image T is enabled, then the lock label under U
		// when it is shown, or else the number of children under the cell's C.
		System.Func<GameObject, string> abi = c => Get<TextMeshProUGUI>(c, "N").text + Get<Image>(c, "T").enabled + (On(c, "U") ? Text(c, "U") : c.Child("C").Children().Count() + "");
		Assert.Equal("ブレイズバーストTrue3|HPアップTrue0", Cells(d, "C", abi));
		Assert.Equal("ファイアショットFalse1|ヒールFalse2|アタックアップFalseLv.15で習得", Cells(d, "B", abi));

		// The server fails the first change: closing its error dialog changes nothing, and a tap
		// after that still goes through; a change redraws every cell from the new personality.
		var cells = d.Child("T").Children().ToArray();
		// The cell objects are captured once and stay the same objects after each redraw.
		Assert.Equal("しんちょう|せっかち|やさしい", Cells(d, "T", c => Get<TextMeshProUGUI>(c, "N").text));
		Click(cells[2], "B");
		Click(Dialog<PersonalChangeDialog>(), "Window/OkButton");
		Click(Dialog<ConnectionErrorDialog>(), "CloseButton");
		// After the error dialog is closed, the current personality is still the old one.
		Assert.Equal("ゆうかん", Get<TextMeshProUGUI>(d, "N").text);
		Click(cells[2], "B");
		Click(Dialog<PersonalChangeDialog>(), "Window/OkButton");
		Assert.True(TestHost.StepUntil(() => Get<TextMeshProUGUI>(d, "N").text == "やさしい", 2));
		Assert.Equal(4, DATAPOOL.ROOT.guardians.First(x => x.uniqueId == "g3").PersonalId);
		// The list now lists the previous personality and leaves out the new current one.
		Assert.Equal("ゆうかん|しんちょう|せっかち", Cells(d, "T", c => Get<TextMeshProUGUI>(c, "N").text));
		Click(cells[2], "B");
		var dialog = Dialog<PersonalChangeDialog>();
		Assert.Equal("やさしい>せっかち", Text(dialog, "Window/BeforeName") + ">" + Text(dialog, "Window/AfterName"));
		Click(dialog, "Window/CancelButton");

		// Locked below the reborn count (a locked tap opens nothing), and open again when filled anew.
		var cell = cells[2].GetComponent<DetailTypeCell>();
		cell.SetData(DATAPOOL.ROOT.Personalitybonus.findById(3), g);
		// Bonus 3 against guardian g shows a lock label of 2, and the tap below opens no dialog.
		Assert.Equal("2", Text(cells[2], "U"));
		Click(cells[2], "B");
		Assert.Null(Dialog<PersonalChangeDialog>());
		cell.SetData(DATAPOOL.ROOT.Personalitybonus.findById(2), g);
		Assert.False(On(cells[2], "U"));
		Click(cells[2], "B");
		Assert.NotNull(Dialog<PersonalChangeDialog>());
	}

	[Fact]
	public void AreaDetailEnemiesQuestMarksClose()
	{
		TestHost.Start();
		SM.ShowDialog("AreaDetailDialog", DATAPOOL.ROOT.Arealist.findById(1)).Subscribe();
		var d = Dialog<AreaDetailDialog>();
		// Only the second enemy of area 1 carries the quest mark.
		Assert.Equal("icon_101False|icon_102True|icon_3False", Cells(d, "Window/List", c => c.GetComponent<Image>().sprite.name + On(c, "QuestIcon")));
		Click(d, "Window/CloseButton");
		EngineHost.Step();
		Assert.True(d == null);
	}

	[Fact]
	public void OrbCellRedWhenShortOpensPieceInfo()
	{
		TestHost.Start();
		var few = New("Orb");
		var enough = New("Orb");
		few.GetComponent<EvoOrbCell>().SetDataAsync(1002, 5, 3).Subscribe();
		EngineHost.Step(0.5f);
		// The second call replaces the first cell's data, which is why its sprite is icon_1001.
		few.GetComponent<EvoOrbCell>().SetDataAsync(1001, 5, 3).Subscribe();
		enough.GetComponent<EvoOrbCell>().SetDataAsync(1002, 2, 3).Subscribe();
		EngineHost.Step(0.5f);
		Assert.Equal("火のオーブ 3/5 icon_1001", Text(few, "N") + " " + Text(few, "H") + Text(few, "W") + " " + few.GetComponent<Image>().sprite.name);
		// W turns red when the second argument 5 exceeds the third, 3, but not when it is 2.
		Assert.Equal(Color.red, Get<Text>(few, "W").color);
		Assert.NotEqual(Color.red, Get<Text>(enough, "W").color);

		Click(few);
		var info = Dialog<CommonDialog>();
		Assert.Equal("進化に必要なオーブです。", Text(info, "Message"));
		// Exactly one dialog is on the layer after the tap.
		Assert.Single(SM.canvasObject.Child("Dialog").Children());
		Click(info, "CloseButton");
		EngineHost.Step();
		Assert.True(info == null);
	}

	[Fact]
	public void DeckColumnTapLeaderRuleThenSaveAndBack()
	{
		TestHost.Start();
		ObservableJRpc.GuardianSetformation(1).Subscribe(); // deck 2 in use: the rule reads deck 1
		SM.PushScreen(2).Subscribe(); // home, below the deck screen
		SM.PushScreen(24, 0).Subscribe();
		EngineHost.Step(0.5f);
		var deck = SM.CurrentScreen.gameObject;
		// Each column gives its level text, or an empty string without a cell, so "10|5|30|" means
		// the fourth column is empty.
		System.Func<string> levels = () => string.Join("|", deck.Children().Select(c => On(c, "Cell") ? Text(c, "Cell/Level") : "").ToArray());
		Assert.Equal("10|5|30|", levels());

		Click(deck, "Column4");
		EngineHost.Step(0.5f);
		var cells = SM.CurrentScreen.GetComponentsInChildren<GuardianCellController>();
		// The deck mark is on the three guardians already in the deck.
		Assert.Equal("g1,g2,g3", Ids(cells.Where(c => On(c.gameObject, "DeckMark")).Select(c => c.GuardianInfo)));
		Click(cells.First(c => c.GuardianInfo.uniqueId == "g1").gameObject); // the leader, into an empty column
		var rule = Dialog<CommonDialog>();
		Assert.Equal("リーダーを外すことはできません。", Text(rule, "Message"));
		Click(rule, "CenterButton");
		Assert.Null(Dialog<CommonDialog>());
		// Refusing the leader leaves the empty column unset.
		Assert.Equal("", UserData.formation[3]);

		// Another guardian, tapped twice: saved on the server once, back once, the deck screen redraws.
		Click(cells.First(c => c.GuardianInfo.uniqueId == "g4").gameObject);
		Click(cells.First(c => c.GuardianInfo.uniqueId == "g4").gameObject);
		// The fourth column now shows g4's level, 1.
		Assert.True(TestHost.StepUntil(() => levels() == "10|5|30|1", 2));
		Assert.Equal("g4", UserData.formation[3]);
		// The deck screen object is the same one, so the list returned to it instead of pushing a
		// new one.
		Assert.Same(deck, SM.CurrentScreen.gameObject);
	}

	[Fact]
	public void SinglePlayPagesColumnsAiAndStart()
	{
		TestHost.Start();
		DATAPOOL.ROOT.stageId = 3; // 99 stamina against 40: refused
		SM.PushScreen(26, 1).Subscribe();
		var s = (SinglePlayDeckSelectScreen)SM.CurrentScreen;
		var h = DATAPOOL.ROOT.helpers[0];
		s.SetHelper(h.gd, h.gd, h);
		EngineHost.Step(1f);
		var go = s.gameObject;
		var cols = go.GetComponentsInChildren<GuardianDeckCell2>();
		// The expected string holds: the 1-based page number; left arrow shown past page 0 and
		// right arrow before page 4; the page's dot sprite; and whether the start button is
		// usable, which needs deck slots 1 to 3 filled. It also holds that page's four column ids,
		// ending with the helper h1, and no guardian still showing its loading marker.
		System.Action<int> AssertPage = page =>
		{
			var deck = UserData.getDeck(page + 1).Take(3);
			Assert.Equal((page + 1) + "" + (page > 0) + (page < 4) + "g_page1" + deck.All(g => g != null) + Ids(deck) + ",h1",
				Text(go, "PageNumber") + On(go, "LeftArrow") + On(go, "RightArrow") + Get<Image>(go, "Dots/" + page).sprite.name + go.Child("StartButton").GetComponent<Button>().interactable
				+ Ids(cols.Skip(page * 4).Take(4).Select(c => c.Guardian)) + Ids(cols.Where(c => c.Guardian != null && On(c.gameObject, "Loading")).Select(c => c.Guardian)));
		};
		AssertPage(1);
		// The scroll snap's hIndex property selects the page.
		var snap = Get<ScrollRectSnap>(go, "Scroll").hIndex;
		snap.Value = 0;
		EngineHost.Step();
		snap.Value = 4; // before page 0's models have loaded: they place nothing
		EngineHost.Step(0.5f);
		Assert.Single(go.GetComponentsInChildren<Camera>()); // the helper's; deck 5 is empty
		AssertPage(4);

		// An AI slot change reaches that slot on every page.
		Click(go, "AutoButton");
		// Slot1 puts the AI icon on the helper's column on the last page and the aichat_icon2
		// sprite on the first column of every page.
		Click(go, "AIWindow/Slot1");
		Assert.True(On(cols[19].gameObject, "AIIcon"));
		Assert.All(cols.Where((c, i) => i % 4 == 0), c => Assert.Equal("aichat_icon2", Get<Image>(c.gameObject, "AIIcon").sprite.name));

		Click(go, "DeckButton");
		EngineHost.Step(0.5f);
		// The deck button pushes screen 24 with the current page index, 4, as its argument.
		Assert.Equal("24 4", SM.CurrentScreen.setting.screen_key + " " + SM.CurrentScreen.Argument);
		SM.OnBackPressed();
		snap.Value = 0;
		EngineHost.Step(0.5f);
		AssertPage(0);
		// Back on page 0, each of the four loaded models renders into its own texture.
		Assert.Equal(4, go.GetComponentsInChildren<Camera>().Select(c => c.targetTexture).Where(t => t != null).Distinct().Count());

		// A refused stage start stops at the error dialog's OK.
		Click(go, "StartButton");
		var error = Dialog<ConnectionErrorDialog>();
		Assert.Equal("スタミナが足りません。", Text(error, "Message"));
		Click(error, "OkButton");
		EngineHost.Step(5f); // past the start button's throttle
		Assert.Same(s, SM.CurrentScreen);
		// A refused start never switches Photon to offline mode.
		Assert.False(PhotonNetwork.offlineMode);

		DATAPOOL.ROOT.stageId = 1;
		Click(go, "StartButton");
		Assert.True(TestHost.StepUntil(() => SM.CurrentScreen && SM.CurrentScreen.Argument is GameInitializeData, 3));
		var arg = (GameInitializeData)SM.CurrentScreen.Argument;
		// A successful start pushes screen 10 with room "single" and stage 1.
		Assert.Equal("10single1", SM.CurrentScreen.setting.screen_key + arg.roomId + arg.stageId);
		Assert.True(PhotonNetwork.offlineMode);
	}
}
