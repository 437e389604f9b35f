/*
 * Runs xUnit tests on the battle UI: each test loads a prefab from Resources, feeds the game's
 * controllers data shaped like network messages, advances time with EngineHost.Step and checks
 * sprite names, slider values, colours and the hierarchy. Scene starts the host, instantiates the
 * prefab, subscribes to loading its sprite sheets into the prefab's Object2D and steps once. Boss
 * and Party build on Scene. Party also fills two guardians and waits out the slide-in, so each
 * party test starts from shown panels. Pairs of Step calls often straddle the end of an animation:
 * one assertion sees it still running and the next sees it finished.
 */
using System.Linq;
using Codex;
using Codex.HadesPage.Battle.UI;
using cdx.battle.v20150427;
using Structs;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestHost;

public class BattleUiTests
{
	static GameObject Scene(string name, params string[] sheets)
	{
		TestHost.Start();
		var go = Object.Instantiate(Resources.Load<GameObject>("Scenes/" + name));
		// Passing true lets GetComponentInChildren search inactive children too, so the Object2D
		// is found even if it starts hidden.
		SpriteLoader.LoadSpriteSheets(sheets, go.GetComponentInChildren<Object2D>(true)).Subscribe();
		EngineHost.Step();
		return go;
	}

	/// <summary>
	/// Throws a NullReferenceException when the object has no Image or the Image has no sprite, so
	/// a failed lookup shows up as an error rather than a wrong name.
	/// </summary>
	static string Sprite(Component c) { return c.GetComponent<Image>().sprite.name; }
	/// <summary>
	/// The boss's parent transform is the enemy layer; the tests look for popups, quest marks and
	/// texts there rather than under the boss.
	/// </summary>
	static BossUIController Boss() { return Scene("EnemyLayer", "battle").GetComponentInChildren<BossUIController>(); }
	static float Bar(BossHpGaugeController g, string bar) { return Part<Slider>(g, bar).value; }

	[Fact]
	public void BossGaugesFillThenMarkTheQuestAndDamageOverflowsIntoTheNextBar()
	{
		var boss = Boss();
		boss.GuardianInfo = new EnemyGuardian_Net { guardian_id = 102, element = 1, isQuest = true };
		boss.BossHps(new[] { 10, 20, 30 }); // replaced in full by the next call
		boss.BossHps(new[] { 100, 200 });
		// Sorting by descending gaugeIndex makes bars[0] the 100 HP gauge and bars[1] the 200 HP
		// gauge. The checks below bear this out: after 150 of 300 HP is lost, bars[0] reads 0 and
		// bars[1] reads 150/200 = 0.75.
		var bars = boss.GetComponentsInChildren<BossHpGaugeController>().OrderBy(g => -g.gaugeIndex).ToArray();
		Assert.Equal(2, bars.Length);
		var layer = boss.transform.parent;
		boss.FillHpbarAnimation();
		// The quest mark is not on the layer after the first 0.7 s. After 1.4 s both red bars are
		// full and the layer's last child holds QuestMark.
		EngineHost.Step(0.7f);
		Assert.Null(layer.Find("Quest"));
		EngineHost.Step(0.7f);
		Assert.Equal(new[] { 1f, 1f }, bars.Select(b => Bar(b, "RedBar")).ToArray());
		Assert.Equal("QuestMark", layer.GetChild(layer.childCount - 1).GetChild(0).name);

		boss.HpDown(300, 150, -150);
		EngineHost.Step(0.5f);
		// ForBar reaches the new values within 0.5 s. RedBar only catches up by 2.1 s, and the
		// emptied gauge's RedBar turns red while the other stays white.
		Assert.Equal(new[] { 0f, 1f }, bars.Select(b => Bar(b, "ForBar")).ToArray());
		EngineHost.Step(1.6f);
		Assert.Equal(new[] { 0f, 0.75f, 0.75f }, new[] { Bar(bars[0], "RedBar"), Bar(bars[1], "RedBar"), Bar(bars[1], "ForBar") });
		Assert.Equal(new[] { Color.red, Color.white }, bars.Select(b => Part<Image>(b, "RedBar").color).ToArray());
		boss.HpDown(150, 50, -100);
		EngineHost.Step(1.1f);
		boss.HpUp(50, 180);
		EngineHost.Step(1.1f);
		// HpUp to 180 fills only the second gauge: 180/200 = 0.9, and its colour is back to white.
		Assert.Equal(0.9f, Bar(bars[1], "RedBar"), 3);
		Assert.Equal(Color.white, Part<Image>(bars[1], "RedBar").color);
		boss.HpDown(180, 170, -10);
		EngineHost.Step(0.3f);
		boss.SetHp(80, 1);
		EngineHost.Step(1f);
		// SetHp(80, 1) shows 0.8 on both of bars[0]'s sliders and leaves bars[1] full. SetHp(50,
		// 2) is read with no step and already shows 0 and 50/200 = 0.25.
		Assert.Equal(new[] { 0.8f, 0.8f, 1f, 1f }, bars.SelectMany(b => new[] { Bar(b, "ForBar"), Bar(b, "RedBar") }).ToArray());
		boss.SetHp(50, 2);
		Assert.Equal(new[] { 0f, 0.25f }, bars.Select(b => Bar(b, "RedBar")).ToArray());
	}

	[Fact]
	public void EnemyPanelShowsGuardianStatusTextsAndIconsAndFades()
	{
		var boss = Boss();
		boss.GuardianInfo = new EnemyGuardian_Net { index = 3, element = 2 };
		// The panel's name comes from the guardian index: index 3 gives "3UI", and element 2 picks
		// the sprite battle_element2.
		Assert.Equal("3UI", boss.name);
		Assert.Equal("battle_element2", Sprite(Part<Image>(boss, "Element")));
		boss.BuffDebuff(DATAPOOL.ROOT.Ability.findById(4));
		boss.BuffDebuff(DATAPOOL.ROOT.Ability.findById(5));
		boss.AbilityResistedEffect(3);
		var layer = boss.transform.parent;
		// The popups are created in call order: a buff text, an abnormal text and the resisted
		// text for argument 3. The newest, BuffText, is the layer's last child.
		Assert.Equal(new[] { "battle_buff_moji1", "battle_abnormal_moji1", "battle_state_moji3" },
			layer.GetComponentsInChildren<DestroyComponent>().Select(Sprite).ToArray());
		Assert.Equal("BuffText", layer.GetChild(layer.childCount - 1).name);
		boss.ResetIcon(new[] { 11 });
		boss.FadeOut();
		// After 1.6 s the fade-out has finished and every DestroyComponent popup is gone.
		// ResetIcon has left exactly one icon, named icon11.
		EngineHost.Step(1.6f);
		Assert.Equal(0f, boss.canvasGroup.alpha);
		Assert.Empty(layer.GetComponentsInChildren<DestroyComponent>());
		Assert.Equal("icon11", Part<Transform>(boss, "Icons").GetChild(0).name);
		Assert.Equal(1, boss.BuffController().Count);
		boss.FadeIn();
		boss.DelayShotAnimation();
		var pulse = Part<Transform>(boss, "Remain/Turn");
		EngineHost.Step(0.2f);
		// At 0.2 s the panel is opaque again, a Quest object is last on the layer and the Turn
		// pulse is at 1.2 scale. It is back to 1 by 0.7 s.
		Assert.True(boss.canvasGroup.alpha == 1 && layer.GetChild(layer.childCount - 1).name == "Quest" && pulse.localScale.x == 1.2f);
		EngineHost.Step(0.5f);
		Assert.Equal(1f, pulse.localScale.x);
	}

	[Fact]
	public void CountdownDrawsTwoDigitsTurnsRedBelowTwoAndFadesAtZero()
	{
		var boss = Boss();
		var digits = new[] { Part<Image>(boss, "Remain/N0"), Part<Image>(boss, "Remain/N1") };
		var turn = Part<Image>(boss, "Remain/Turn");
		boss.Next(123);
		// Only the last two digits of 123 are drawn, as sprites num2 and num3, and both digit
		// images are enabled.
		Assert.True(Part<Transform>(boss, "Remain").gameObject.activeSelf && digits[1].enabled);
		Assert.Equal(new[] { "battle_turn_num2", "battle_turn_num3" }, digits.Select(Sprite).ToArray());
		boss.Next(1);
		Assert.Equal("battle_turn_num1", Sprite(digits[0]));
		Assert.False(digits[1].enabled);
		// A count of 1 uses a single digit and hides the second. The digit and Turn both turn red
		// (255, 97, 97).
		Assert.Equal(new Color[] { new Color32(255, 97, 97, 255), new Color32(255, 97, 97, 255) }, new[] { digits[0].color, turn.color });
		boss.Next(0);
		// At zero, Turn is still opaque at 0.4 s and both images are fully transparent by 1.1 s. A
		// later count of 5 brings them back to white within 0.6 s.
		EngineHost.Step(0.4f);
		Assert.Equal(1f, turn.color.a);
		EngineHost.Step(0.7f);
		Assert.Equal(new[] { 0f, 0f }, new[] { turn.color.a, digits[0].color.a });
		boss.Next(5);
		EngineHost.Step(0.6f);
		Assert.Equal(new[] { Color.white, Color.white }, new[] { digits[0].color, turn.color });
	}

	[Fact]
	public void DamageNumberStandsOverTheHeadCountsUpFloatsAndGoes()
	{
		var layer = Boss().transform.parent;
		var text = Object.Instantiate(Resources.Load<GameObject>("Battle/DamageText"), layer).GetComponent<TextMeshProUGUI>();
		text.GetComponent<DamageTextController>().CreateDamageText(
			new CDXTimeLine { what = 250, ability_id = 2, flag = 4 }, new EnemyGuardian_Net { guardian_id = 101 });
		var rect = text.GetComponent<RectTransform>();
		// Guardian 101 puts the number at (100, 250). Flag 4 gives the two state sprites moji1 and
		// moji3 and the DamageWeak font material.
		Assert.Equal(new Vector2(100, 250), rect.anchoredPosition);
		Assert.Equal(new[] { "battle_damage_moji1", "battle_damage_moji3" }, text.GetComponentsInChildren<StateTextController>().Select(Sprite).ToArray());
		Assert.Equal("DamageWeak", text.fontSharedMaterial.name);
		EngineHost.Step(0.2f);
		// Partway through, the number is counting up: it already reads at least 100 but has not
		// reached 250.
		Assert.InRange(int.Parse(text.text), 100, 249);
		EngineHost.Step(1.1f);
		Assert.Equal("250", text.text);
		// By 1.3 s the number shows the full 250 and has risen more than 80 above its starting y
		// of 250.
		Assert.True(rect.anchoredPosition.y > 330f);
		EngineHost.Step(0.2f);
		// Destroyed Unity objects compare equal to null, so this checks that the text was removed
		// by 1.5 s.
		Assert.True(text == null);
	}

	static PlayerLayerController Party()
	{
		var layer = Scene("Party", "battle").transform.Find("L").GetComponent<PlayerLayerController>();
		// Two guardians, A at index 0 and B at index 1, each with hp_max 9 and mp 3. Later HP
		// fractions are taken out of 9, so HP 3 reads 0.33.
		layer.SetGuardinaInfo(new[] { Guardian(0, 2, "A"), Guardian(1, 3, "B") });
		layer.SetSlideAnimation();
		EngineHost.Step(0.7f);
		return layer;
	}

	static PlayerGuardian_Net Guardian(int index, int id, string name)
	{
		return new PlayerGuardian_Net { index = index, guardian_id = id, name = name, hp_max = 9, mp = 3 };
	}

	[Fact]
	public void PanelTapSendsTheActionAndChatAndTurnStateReachThePanels()
	{
		var panels = Party().PlayerControllers;
		var sent = new System.Collections.Generic.List<string>();
		// Offline mode is set before subscribing, so the recorded actions come from the offline
		// PhotonManager.
		PhotonManager.offlineMode();
		PhotonManager.Instance.ActionAsObservable().Subscribe(m => sent.Add(m.series + " " + m.uid + " " + m.target));
		var player = BattlePlayer.Instance;
		var tap = panels[1].GetComponent<Button>().onClick;
		// This tap comes before any target selection and sends nothing: only series 7 and 8 are
		// recorded.
		tap.Invoke();
		player.StartTargetSelect(new UseAbility { series = 7 });
		player.StartTimer(9f);
		// The tap during target selection sends series 7 with panel index 1 as target, and it ends
		// both target selection and the timer.
		tap.Invoke();
		Assert.False(player.IsTargetSelect || player.IsTimerRunning);
		player.StartTargetSelect(new UseAbility { series = 8 });
		player.StartTimer(0.5f);
		// With no tap, the 0.5 s timer runs out within 0.6 s and series 8 is still sent, again
		// with target 1.
		EngineHost.Step(0.6f);
		Assert.Equal(new[] { "7 " + DATAPOOL.ROOT.uid + " 1", "8 " + DATAPOOL.ROOT.uid + " 1" }, sent.ToArray());

		PhotonManager.Instance.GetComponent<ChatRpcObject>().SendChat(1, 2);
		// The chat stamp sent with arguments 1 and 2 appears on panel 1 as battle_chat_stamp2.
		Assert.Equal("battle_chat_stamp2", Sprite(panels[1].transform.Find("GoodJob")));
		player.UpdatePlayerAfter(new[] { Guardian(0, 2, "C"), Guardian(1, 3, "D") });
		Assert.Equal(new[] { "C", "D" }, panels.Select(p => Part<Text>(p, "Name").text).ToArray());
	}

	[Fact]
	public void CompatibilityPicksResistWeakAndCriticalLooksAndADodgeHidesTheNumber()
	{
		var layer = Party();
		var panels = layer.PlayerControllers;
		layer.Damage(new CDXTimeLine { who = 0, what = 40, ability_id = 2 });
		layer.Damage(new CDXTimeLine { who = 1, what = 40, ability_id = 2, flag = 1 });
		var texts = panels.Select(p => p.GetComponentInChildren<TextMeshProUGUI>()).ToArray();
		System.Func<float[]> y = () => texts.Select(t => t.GetComponent<RectTransform>().anchoredPosition.y).ToArray();
		var start = y();
		// With no flag, the hit uses the resist look; flag 1 uses the critical look. Their state
		// sprites are moji4 for panel 0 and moji3 then moji2 for panel 1.
		Assert.Equal(new[] { "DamageResist", "DamageCritical" }, texts.Select(t => t.fontSharedMaterial.name).ToArray());
		Assert.Equal(new[] { "battle_damage_moji4", "battle_damage_moji3", "battle_damage_moji2" },
			texts.SelectMany(t => t.GetComponentsInChildren<StateTextController>()).Select(Sprite).ToArray());
		EngineHost.Step(1.3f);
		// At 1.3 s the resisted number has not moved, while the critical one has risen more than
		// 50. Both are destroyed by 1.5 s.
		Assert.True(y()[0] == start[0] && y()[1] > start[1] + 50);
		EngineHost.Step(0.2f);
		Assert.True(texts[0] == null && texts[1] == null);

		layer.Damage(new CDXTimeLine { what = 40, ability_id = 8, flag = 2 });
		var dodge = panels[0].GetComponentInChildren<TextMeshProUGUI>();
		// With flag 2 the number text is disabled and only the moji6 sprite shows. The text lives
		// past 2.5 s and is gone by 3.1 s.
		Assert.False(dodge.enabled);
		Assert.Equal("battle_damage_moji6", Sprite(dodge.GetComponentInChildren<StateTextController>()));
		EngineHost.Step(2.5f);
		Assert.False(dodge == null);
		EngineHost.Step(0.6f);
		Assert.True(dodge == null);
	}

	[Fact]
	public void HateStaysWhileAnotherSourceHoldsItAndSealDrawsSealedMp()
	{
		var layer = Party();
		var panels = layer.PlayerControllers;
		System.Func<bool[]> hate = () => panels.Select(p => p.transform.Find("Hate").gameObject.activeSelf).ToArray();
		var played = false;
		layer.ObservableAngryTargetAnimation(new CDXTimeLine { who = 5 }).Subscribe(_ => played = true);
		layer.ObservableAngryTargetsAnimation(new CDXTimeLine { who = 6 });
		// Hate sources 5 and 6 together light the Hate mark on both panels. Tranquilizing 6 clears
		// panel 1 only, and panel 0's mark stays until 5 is tranquilized too.
		Assert.Equal(new[] { true, true }, hate());
		layer.Tranquilize(new CDXTimeLine { who = 6 });
		Assert.Equal(new[] { true, false }, hate());
		layer.Tranquilize(new CDXTimeLine { who = 5 });
		Assert.Equal(new[] { false, false }, hate());
		EngineHost.Step(1f);
		Assert.True(played);

		var mp = panels[0].transform.Find("Mp");
		layer.StatusIconAdd(new CDXTimeLine { ability_id = 11 });
		// Status 11 switches the MP frame to its "a" sprite: mp 3 shows battle_frame_mp3a. MpUp
		// keeps the suffix (mp5a), and removing the status drops it (mp5).
		Assert.Equal("battle_frame_mp3a", Sprite(mp));
		layer.MpUp(new CDXTimeLine { after = 5 });
		EngineHost.Step(0.7f);
		Assert.Equal("battle_frame_mp5a", Sprite(mp));
		layer.StatusIconDel(new CDXTimeLine { ability_id = 11 });
		Assert.Equal("battle_frame_mp5", Sprite(mp));
		mp.GetComponent<PlayerMpController>().AddMp(1);
		mp.GetComponent<PlayerMpController>().AddMp(1); // within the first one's animation
		EngineHost.Step(0.7f);
		// Two AddMp(1) calls back to back give 5 + 1 + 1 = 7, so the second is not lost while the
		// first still animates.
		Assert.Equal("battle_frame_mp7", Sprite(mp));
	}

	[Fact]
	public void RewardIsRevealedWhenTheBoxAnimationEnds()
	{
		var reward = Scene("BattleReward", "result", "normalitem").GetComponent<BattleRewardObject>();
		var item = Part<Image>(reward, "Item");
		var done = false;
		Observable.FromCoroutine(() => reward.SetRewardAsync(new BattleRewardData { rewardType = CONSTPARAM.ENUM_reward_type.REWARD_POINT,
			nameplate = "plate", spriteName = "item_coin", rarity = 2, num = 30 })).Subscribe(_ => done = true);
		EngineHost.Step(0.5f);
		// At 0.5 s the box shows the rarity-2 sprite, the item is still hidden and the coroutine
		// has not finished.
		Assert.Equal("result_item_box2", Sprite(Part<Image>(reward, "Box")));
		Assert.False(done || item.enabled);
		EngineHost.Step(0.7f);
		Assert.True(done && !Part<Transform>(reward, "Box").gameObject.activeSelf);
		// Once the box animation ends, the item shows coin sprite, NormalItem material, bonus
		// backing, "x30" from num 30 and the nameplate. Exactly one sound, 226, has played.
		Assert.Equal(new[] { "item_coin", "NormalItem", "result_item_bonus_sitaji0", "x30", "plate" }, new[] {
			Sprite(item), item.material.name, Sprite(Part<Image>(reward, "Type")),
			Part<Text>(reward, "Num").text, Part<Text>(reward, "Plate/Name").text });
		Assert.Equal(new[] { 226 }, SingletonBase<SePlayer>.Instance.Played.ToArray());
	}

	[Fact]
	public void StageOpenEffectEndsWithItsAnimationOrSkipAndDeadWispStopsItsParticles()
	{
		var effect = Scene("StageOpenEffect").GetComponent<StageOpenEffect>();
		// The copy is made before PlayEffect, so the skipped effect starts from the same untouched
		// state.
		var skipped = Object.Instantiate(effect);
		int ends = 0;
		effect.PlayEffect().Subscribe(_ => ends++);
		EngineHost.Step(1.4f);
		Assert.Equal(0, ends);
		EngineHost.Step(0.2f);
		// The effect ends on its own between 1.4 s and 1.6 s and signals once. The skipped copy
		// signals within 2 s, ending transparent with its Animator disabled.
		Assert.Equal(1, ends);
		skipped.PlayEffect().Subscribe(_ => ends++);
		skipped.Skip();
		EngineHost.Step(2f);
		Assert.Equal(2, ends);
		Assert.True(skipped.canvasGroup.alpha == 0 && !skipped.GetComponent<Animator>().enabled);

		var wisp = Object.Instantiate(Resources.Load<GameObject>("Scenes/Wisp")).transform;
		EngineHost.Step();
		wisp.Find("Off").gameObject.SetActive(false);
		ScriptableObject.CreateInstance<WispDeadStateMachineBehaviour>().OnStateEnter(wisp.GetComponent<Animator>(), new AnimatorStateInfo(), 0);
		// Off is switched off just before the dead-state behaviour enters. Afterwards On has
		// stopped and Off is playing.
		Assert.Equal(new[] { false, true }, new[] { Part<ParticleSystem>(wisp, "On").isPlaying, Part<ParticleSystem>(wisp, "Off").isPlaying });
	}
	[Fact]
	public void TargetMarksTurnFrameTimelineEventsAndResumeReachThePanels()
	{
		var layer = Party();
		var p = layer.PlayerControllers;
		var player = BattlePlayer.Instance;
		// For each panel, gives "-" when the object is inactive, the sprite name for an Image, the
		// text for a Text and "+" otherwise, joined with commas; for example "-,battle_target".
		System.Func<string, string> all = path => string.Join(",", p.Select(c => c.transform.Find(path)).Select(t =>
			!t.gameObject.activeSelf ? "-" : t.GetComponent<Image>() != null ? Sprite(t) : t.GetComponent<Text>() != null ? t.GetComponent<Text>().text : "+").ToArray());
		var frame = Part<Image>(layer, "F");
		frame.enabled = false;
		layer.UpPlayerAnimation(1);
		EngineHost.Step(0.05f);
		// Within 0.05 s the frame is shown again at (50, 40), though it was disabled just before.
		Assert.True(frame.enabled && frame.GetComponent<RectTransform>().anchoredPosition == new Vector2(50, 40));
		player.EnterButton(10);
		Assert.Equal("-,battle_target", all("Mark"));
		player.EnterButton(3);
		Assert.Equal("battle_target_select,battle_target_select", all("Mark"));
		player.ExitButton();
		Assert.Equal("-,-", all("Mark"));
		player.EnterButton(4);
		player.StartTargetSelect(new UseAbility());
		player.ExitButton();
		// After ExitButton, a target selection started while button 4 is entered leaves
		// battle_target on both panels; EnterButton(2) then clears them.
		Assert.Equal("battle_target,battle_target", all("Mark"));
		player.EnterButton(2);
		Assert.Equal("-,-", all("Mark"));
		EngineHost.Step(1f);
		// After 1 s the frame is hidden and fully transparent, and panel 1 has moved up to y 100.
		// DownPlayerAnimation later brings it to 80.
		Assert.True(!frame.enabled && frame.color.a == 0 && p[1].GetComponent<RectTransform>().anchoredPosition.y == 100);
		layer.PlaySPEffect(Vector3.one);
		Assert.Equal("-,+,-,+", all("S") + "," + all("T"));
		layer.StopSPEffect();
		layer.DownPlayerAnimation(1);

		layer.HP_DOWN(new CDXTimeLine { who = 0, before = 9, after = 3 });
		layer.HP_UP(new CDXTimeLine { who = 1, after = 6 });
		layer.SpUp(new CDXTimeLine { after = 50, flag = 1 });
		layer.SpDown(new CDXTimeLine { who = 1, after = 20 });
		layer.MpDown(new CDXTimeLine { who = 1 });
		layer.MpDown(new CDXTimeLine { what = 2, after = 1 });
		layer.AbilityResistedEffect(new CDXTimeLine { who = 1, what = 3 });
		layer.AbLastStand(new CDXTimeLine { who = 1, ability_id = 7 });
		layer.AbilityHitSucess(new CDXTimeLine { who = 1, ability_id = 5 });
		layer.StatusIconAdd(new CDXTimeLine { ability_id = 4 });
		layer.StatusIconLive(new CDXTimeLine { ability_id = 4, after = 1 });
		layer.Heal(new CDXTimeLine { who = 1, what = 5, flag = 1 });
		layer.MpDamage(new CDXTimeLine { who = 1, what = 2 }).Subscribe();
		EngineHost.Step(0.6f);
		// Seven popups remain after 0.6 s, in the order the events were applied.
		Assert.Equal(new[] { "battle_damage_moji2", "battle_buff_moji1", "battle_state_moji_mp0", "battle_state_moji3", "battle_buff_moji3", "battle_abnormal_moji1", "battle_damage_moji2" },
			layer.GetComponentsInChildren<DestroyComponent>().Select(Sprite).ToArray());
		// HP 3/9 = 0.33 and 6/9 = 0.67, SP after 50 and 20 reads 0.5 and 0.2, and panel 1 sits at
		// y 80.
		Assert.Equal("0.33,0.67,0.5,0.2,80", string.Join(",", new[] { Part<Slider>(p[0], "Hp").value, Part<Slider>(p[1], "Hp").value, Part<Slider>(p[0], "Sp").value, Part<Slider>(p[1], "Sp").value, p[1].GetComponent<RectTransform>().anchoredPosition.y }.Select(v => v.ToString("0.##")).ToArray()));
		// MP frames show 1 for panel 0 (what 2, after 1) and 0 for panel 1. Panel 1's heal number
		// reads 5 and its last Text reads -2 from the MP damage.
		Assert.Equal("3,6|battle_frame_mp1,battle_frame_mp0|-,-|5|-2", all("Hp") + "|" + all("Mp") + "|" + all("S") + "|" + p[1].GetComponentInChildren<TextMeshProUGUI>().text + "|" + p[1].GetComponentsInChildren<Text>().Last().text);
		Assert.True(p[0].BuffController().IsFlashing(4));
		layer.StatusIconLive(new CDXTimeLine { ability_id = 4, after = 2 });
		// The status icon flashes with after 1 and stops flashing once after is 2.
		Assert.False(p[0].BuffController().IsFlashing(4));
		layer.DROP_HP_UP(new itemCatchResponse { player_after = new[] { new SingleTurnbattleLogs.currentGuardianState { hp = 7 }, new SingleTurnbattleLogs.currentGuardianState { hp = 8 } } });
		Assert.Equal("7,8", all("Hp"));
		// Only panel 0 is updated here; after a step its Hp text reads 2 and its first icon is
		// icon10.
		layer.PlayerState(new CDXTimeLine { gdata = new SingleTurnbattleLogs.currentGuardianState { hp = 2, buffs = new[] { 10 } } });
		EngineHost.Step();
		Assert.Equal("2|icon10", Part<Text>(p[0], "Hp").text + "|" + Part<Transform>(p[0], "Icons").GetChild(0).name);

		var g = Guardian(0, 2, "R");
		g.after = new SingleTurnbattleLogs.currentGuardianState { hp = 4, mp = 2, buffs = new[] { 7 } };
		layer.gameObject.SetActive(false);
		// The layer is deactivated first, and Resume turns it back on. Guardian R's after state
		// replaces panel 0 (hp 4, mp 2, one buff), panel 1 keeps B's 8 HP, and NextGuardianIndex 1
		// shows T on panel 1.
		Observable.FromCoroutine(() => layer.Resume(new BattleData { PlayerGuardians = new[] { g }, NextGuardianIndex = 1 })).Subscribe();
		EngineHost.Step(0.7f);
		Assert.True(layer.gameObject.activeSelf && p[0].BuffController().Count == 1);
		Assert.Equal("R,B|4,8|battle_frame_mp2,battle_frame_mp0|-,+", all("Name") + "|" + all("Hp") + "|" + all("Mp") + "|" + all("T"));
	}
}
