/*
 * Drives the row of player panels in a battle. Timeline events, addressed by player index, are
 * routed to the matching PlayerController, and clicks, chat messages, ability-button hovers and
 * roster updates are turned into panel changes. The object stays hidden from Awake until
 * SetSlideAnimation or Resume activates it. UpPlayerAnimation stores the acting player in
 * currentGuardian, which the MP, SP-effect and self-target code then use. Hate markers are kept as
 * target/source pairs so that Tranquilize can clear them by source.
 */
namespace Codex
{
	using CDX.Util;
	using cdx.battle.v20150427;
	using Codex.HadesPage.Battle.Effects;
	using Codex.HadesPage.Battle.UI;
	using Datapool.Staticdata;
	using Enums;
	using Photon;
	using Structs;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;

	public class PlayerLayerController : Object2D
	{
		public PlayerController[] PlayerControllers
		{
			get { return Players; }
		}

		[SerializeField]
		private PlayerController[] Players;

		/// <summary>
		/// Index into Players of the acting player; it starts at 0 and only UpPlayerAnimation
		/// changes it.
		/// </summary>
		private int currentGuardian;

		[SerializeField]
		private Image frameEffect;

		/// <summary>
		/// Pairs of (marked player, source) added by Angry; duplicates are kept, and Tranquilize
		/// removes pairs by source.
		/// </summary>
		private List<UniRx.Tuple<int, int>> angryCounter = new List<UniRx.Tuple<int, int>>();
		private GameObject mpDamageRes = null;

		protected override void Awake()
		{
			this.gameObject.SetActive(false);
		}

		protected override IEnumerator Start()
		{
			BattlePlayer battlePlayer = BattlePlayer.Instance;
			// Each panel's clicks are tagged with its array index and merged into one stream.
			// Clicks outside target selection are ignored, and ThrottleFirst keeps only the first
			// click in any one-second window, so a double click sends one action. The target is
			// changed before the action is sent, and the marks are cleared after it.
			Players.Indexed().Select(item => item.Element.OnPointerClickAsObservable().Select(__ => item.Index))
				.Merge()
				.Where(_ => battlePlayer.IsTargetSelect)
				.ThrottleFirst(System.TimeSpan.FromSeconds(1))
				.Subscribe(i =>
				{
					battlePlayer.ChangePlayerTarget(i);
					battlePlayer.StopTimer();
					battlePlayer.SendAction(battlePlayer.useAbility.series, DATAPOOL.ROOT.uid);
					CancelSelectTarget();
				})
				.AddTo(this.gameObject);

			ChatRpcObject rpcObject = PhotonManager.Instance.GetComponent<ChatRpcObject>();
			rpcObject.ChatAsObservable()
				.Subscribe(message =>
				{
					Players[message.index].ShowGoodJob(message.ID);
				})
				.AddTo(this);

			battlePlayer.UpdatePlayerAfterAsObservable()
				.Subscribe(afterInfo =>
				{
					// afterInfo.after must hold at least as many entries as Players, in the same
					// order.
					for (int i = 0; i < this.Players.Length; i++)
					{
						this.Players[i].PlayerGuardian = afterInfo.after[i];
						this.Players[i].SetNamePlate(afterInfo.after[i].name);
					}
				})
				.AddTo(this);

			this.OnEnterButtonObserver();

			yield break;
		}

		void OnEnterButtonObserver()
		{
			// Each subscription below runs its own lookup, since this selected stream is not
			// shared, and one ability can pass several of the filters.
			var ability = BattlePlayer.Instance.OnEnterButtonAsObservable()
				.Select(callback => DATAPOOL.ROOT.Ability.findById(callback.abilityId));

			ability.Where(abi => abi.IsSelfTarget()).Subscribe(x => {
				foreach (var player in Players)
				{
					player.HideTargetMark();
				}
				Players[currentGuardian].ShowTargetMark(false);
			}).AddTo(this);
			// Single-ally abilities mark every panel with the true variant of the mark, and
			// all-ally abilities use the false variant.
			ability.Where(abi => abi.IsOnePTNRTarget()).Subscribe(x => {
				foreach (var player in Players)
				{
					player.HideTargetMark();
					player.ShowTargetMark(true);
				}
			}).AddTo(this);
			ability.Where(abi => abi.IsAllPTNRTarget()).Subscribe(x => {
				foreach (var player in Players)
				{
					player.HideTargetMark();
					player.ShowTargetMark(false);

				}
			}).AddTo(this);

			ability.Where(abi => !abi.IsFriendsTarget()).Subscribe(x =>
			{
				foreach (var player in Players)
				{
					player.HideTargetMark();
				}
			}).AddTo(this);

			// Leaving the button clears the marks only when no target selection is under way, so
			// the marks stay visible while a target is chosen.
			BattlePlayer.Instance.OnExitAsObservable()
				.Where(_ => !BattlePlayer.Instance.IsTargetSelect)
				.Subscribe(_ =>
				{
					foreach (var player in Players)
					{
						player.HideTargetMark();
					}
				}).AddTo(this);
		}

		public void Prompt(BattleData battleData)
		{
		}

		public void CancelSelectTarget()
		{
			foreach (PlayerController pc in Players)
			{
				pc.HideTargetMark();
			}

		}

		public void PlayerState(cdx.battle.v20150427.CDXTimeLine timeline)
		{
			PlayerController pc = Players[timeline.who];
			SingleTurnbattleLogs.currentGuardianState state = timeline.gdata;
			pc.SetCurrentState(state);
		}

		public void SetGuardinaInfo(PlayerGuardian_Net[] guardians)
		{
			for (int i = 0; i < guardians.Length; i++)
			{
				PlayerController pc = Players[i];
				pc.SetPlayerGuardian(guardians[i]);
			}

		}

		public void SetSlideAnimation()
		{

			this.gameObject.SetActive(true);

			RectTransform recT = this.GetComponent<RectTransform>();
			// The panel is moved down by its own height and then slides to anchored y 0 over half
			// a second; with a height of 200 and local y 0 it starts at local y -200.
			recT.SetPositionY(recT.localPosition.y - recT.sizeDelta.y);
			LeanTween.move(recT, new Vector2(recT.anchoredPosition.x, 0), 0.5f);



		}

		public void SetNewMp(int newMp)
		{
			Players[currentGuardian].SetMp(newMp);
		}

		public void HP_UP(CDXTimeLine t)
		{
			Players[t.who].HP_UP(t.Before(), t.After());
		}

		public void DROP_HP_UP(itemCatchResponse responce)
		{
			foreach (var pc in this.Players.Indexed())
			{
				// The before value is the HP the panel already holds, and the after value is taken
				// from the response at the same index, so player_after must cover every panel.
				CodexUtil.DLog(string.Format("DROP_HP_UP [index]{0},[before]{1},[current]{2}", pc.Index,pc.Element.PlayerGuardian.hp,responce.player_after[pc.Index].hp));
				pc.Element.HP_UP(pc.Element.PlayerGuardian.hp, responce.player_after[pc.Index].hp);
			}
		}

		public void HP_DOWN(CDXTimeLine t)
		{
			Players[t.who].HP_DOWN(t.Before(), t.After());
		}


		public UniRx.IObservable<UniRx.Unit> MpDamage(CDXTimeLine t)
		{
			// The prefab is loaded on the first call and cached in mpDamageRes, and later calls
			// reuse it. Either way, the returned observable completes after the damage text has
			// been passed to the player given by t.who.
			if (mpDamageRes == null)
			{
				return AssetLoader.loadPrefab("MpDamageText")
					.ForEachAsync(result =>
					{
						mpDamageRes = result;
						Players[t.who].MpDamage(mpDamageRes, t);
					});
			}
			else
			{
				return Observable.Return(mpDamageRes)
					.ForEachAsync(result =>
					{
						Players[t.who].MpDamage(mpDamageRes, t);
					});
			}

		}

		public void Damage(CDXTimeLine t)
		{
			Players[t.who].SetDamage(t);
		}

		public void Heal(CDXTimeLine t)
		{
			Players[t.who].HealEvent(t.what, t.IsCritical());
		}

		public void MpUp(CDXTimeLine t)
		{
			Players[t.who].SetMp(t.After());
		}

		public void MpDown(CDXTimeLine t)
		{
			// A positive amount sets the new MP; zero or less instead records a use that cost no
			// MP.
			if (t.what > 0)
			{
				Players[t.who].SetMp(t.After());
			}
			else
			{
				Players[t.who].AppendMpUseZero();
			}
		}

		public void SpUp(CDXTimeLine t)
		{
			Players[t.who].SetNewSP(t.After(), t.IsCritical());
		}

		public void SpUp(int index, int sp)
		{
			Players[index].SetNewSP(sp, false);
		}

		public void SpDown(CDXTimeLine t)
		{
			Players[t.who].SetNewSP(t.After(), false);
		}

		public void StatusIconAdd(CDXTimeLine t)
		{
			Players[t.who].AppendText(t.SD_Ability());
			Players[t.who].AddIcon(t.SD_Ability());
			Players[t.who].SearedCheck(t.SD_Ability());

		}

		public void StatusIconDel(CDXTimeLine t)
		{
			Players[t.who].RemoveIcon(t.ability_id.Value);

		}

		public void StatusIconLive(CDXTimeLine t)
		{
			// A remaining value of 1 or less makes the icon flash, and 2 or more stops the
			// flashing.
			if (t.After() <= 1)
			{
				Players[t.who].BuffController().FlashingIcon(t.ability_id.Value);
			}
			else
			{
				Players[t.who].BuffController().DeleteFlashingIcon(t.ability_id.Value);
			}
		}

		public void AbilityResistedEffect(CDXTimeLine t)
		{
			Players[t.who].AbilityResistedEffect(t.what);
		}

		public void AbLastStand(CDXTimeLine t)
		{
			Players[t.who].AbLastStand(t.ability_id.Value);
		}
		public void AbilityHitSucess(CDXTimeLine t)
		{
			Players[t.who].AppendText(t.SD_Ability());
			Players[t.who].SearedCheck(t.SD_Ability());
		}

		public void UpPlayerAnimation(int who)
		{
			this.currentGuardian = who;
			Players[who].UpAnimation();
			// The frame is placed at half the player's anchored y (y -80 puts it at -40). It fades
			// from 0.5 to 1 over 0.6 s and back to 0 over 0.4 s, turns once, and grows from 0.2 to
			// full size over 1 s, after which it is disabled.
			Vector2 position = this.Players[who].GetComponent<RectTransform>().anchoredPosition;
			position.y = position.y / 2f;
			RectTransform frameRect = this.frameEffect.GetComponent<RectTransform>();
			frameRect.anchoredPosition = position;
			LeanTween.alpha(frameRect, 1f, 0.6f)
				.setFrom(0.5f)
				.setOnComplete(() => LeanTween.alpha(frameRect, 0f, 0.4f));
			LeanTween.rotate(frameRect, 360f, 1.0f);
			LeanTween.scale(frameRect, new Vector2(1f, 1f), 1.0f)
				.setOnComplete(() =>
				{
					this.frameEffect.enabled = false;
				})
				.setFrom(new Vector2(0.2f, 0.2f));
			// The image is switched on 0.01 s after the tweens start and off again when the scale
			// tween completes.
			LeanTween.delayedCall(0.01f, () =>
				{
					this.frameEffect.enabled = true;
				});
		}

		public void DownPlayerAnimation(int who)
		{
			// Out-of-range indexes are ignored here, unlike in the other index-based calls.
			if (0 <= who && who < Players.Length)
			{
				Players[who].DownAnimation();
			}
		}

		public void BeforeExecutionDoTimeline()
		{
			foreach (PlayerController pc in Players)
			{
				pc.HideTargetMark();
			}
		}

		public void PlaySPEffect(Vector3 buttonPos)
		{
			Players[currentGuardian].PlaySpEffect(buttonPos);
		}

		public void StopSPEffect()
		{
			Players[currentGuardian].StopSpEffect();
		}

		private Subject<int> OnGoodJobAsObservable;
		public IObservable<int> OnGoodJobTimingAsObservable()
		{
			return OnGoodJobAsObservable ?? (OnGoodJobAsObservable = new Subject<int>());
		}

		public IObservable<Unit> ObservableAngryTargetAnimation(CDXTimeLine t)
		{
			// The hate marker is recorded at once, but the targeting effect coroutine starts only
			// when the returned observable is subscribed.
			Angry(t.what, t.who);
			return Observable.FromCoroutine(() => this.PlayerControllers[t.what].GenerateSpecialActionTargetingFx(t.who));
		}

		public IEnumerable<IObservable<Unit>> ObservableAngryTargetsAnimation(CDXTimeLine t)
		{
			var result = new List<IObservable<Unit>>();
			foreach(var player in this.PlayerControllers)
			{
				result.Add(Observable.FromCoroutine(() => player.GenerateSpecialActionTargetingFx(t.who)));
				Angry(player.guardianIndex, t.who);
			}

			return result;
		}

		public void Angry(int what, int who)
		{
			angryCounter.Add(UniRx.Tuple.Create(what, who));
			Players[what].CreateHateIcon();
		}

		public void Tranquilize(CDXTimeLine t)
		{
			// Drops every pair from this source, then clears the icon of each player that nobody
			// targets any longer. With pairs (0,3), (1,3) and (1,4), calming source 3 leaves
			// (1,4): player 0 loses its icon and player 1 keeps it. This relies on guardianIndex
			// matching the positions in Players that Angry indexes.
			angryCounter.RemoveAll(tuple => tuple.Item2 == t.who);
			foreach (var player in Players)
			{
				if (!angryCounter.Any(tuple => tuple.Item1 == player.guardianIndex))
				{
					player.RemoveHateTargetIcon();
				}
			}
		}

		public IEnumerator Resume(BattleData battleData)
		{
			// プレイヤー情報セットアップ
			foreach(var guardian in battleData.PlayerGuardians)
			{
				// Each guardian is placed by its own index, not by its order in the list; icons
				// are cleared before the saved buffs are added again.
				var pc = this.Players[guardian.index];
				pc.SetPlayerGuardian(guardian);
				pc.DownAnimation();
				pc.ThinkingImageDisable();
				pc.SetNewHp(guardian.after.hp);
				pc.SetNewSP(guardian.after.sp);
				pc.SetMp(guardian.after.mp);
				pc.RemoveAll();
				foreach(var buff in guardian.buffAbility())
				{
					pc.AddIcon(buff.ability);
				}
				pc.DownAnimation();
				pc.ThinkingImageDisable();
			}

			// 行動中のプレイヤーを有効化
			this.gameObject.SetActive(true);
			// The next player is raised 0.2 s after the row is shown, and the coroutine ends 0.2 s
			// after that.
			yield return new WaitForSeconds(0.2f);
			this.Players[battleData.NextGuardianIndex].UpAnimation();
			yield return new WaitForSeconds(0.2f);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Drops the cached prefab and completes the good-job stream so its subscribers see it
			// end.
			mpDamageRes = null;

			if (OnGoodJobAsObservable != null)
			{
				OnGoodJobAsObservable.OnCompleted();
				OnGoodJobAsObservable = null;
			}
		}
	}
}
