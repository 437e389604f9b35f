/*
 * Drives a status bar showing the stamina gauge and timers, the coin count, the player rank gauge
 * and a skill-point button. Start wires the button clicks, a stamina stream from StaminaManager
 * and a one-second timer that calls UpdateContents. UpdateStamina stores current and max, which
 * the timer texts and the recovery flow read. UpdateEffect runs count-up animations for stamina,
 * coin and rank in parallel and keeps isUpdateEffectNow set until they all finish, which pauses
 * the per-second refresh. Rank animations run as coroutines that fill the gauge once per rank
 * gained, then make a final partial fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using CodexEnums = CONSTPARAM.Screensetting.ENUM_transition_type;
using Codex.shop;

namespace Codex
{
	public class StatusBarController : Object2D, IScreenAnimation
	{
		const int COIN_SE_ID = 196;

		[SerializeField]
		Button RecoveryButton;
		[SerializeField]
		Button StaminaTimeSwap;
		[SerializeField]
		Button PurchaseButton;

		[SerializeField]
		Image StaminaBar;
		[SerializeField]
		Image RankBar;

		[SerializeField]
		Text CurrentStamina = null;
		[SerializeField]
		Text MaxStamina = null;
		[SerializeField]
		Text NextStaminaTime = null;
		[SerializeField]
		Text AllStaminaTime = null;
		[SerializeField]
		Text HaveCoinNum = null;
		[SerializeField]
		Text CurrentRank = null;
		[SerializeField]
		Text RemainingExp = null;

		[SerializeField]
		GameObject AtFull = null;
		[SerializeField]
		GameObject AtNext = null;

		[SerializeField]
		GameObject resCountUpEffect;
		[SerializeField]
		RectTransform rtCoin;
		[SerializeField]
		RectTransform rtRank;

		[SerializeField]
		Button skillPointButton = null;
		[SerializeField]
		Image skillPointWaku = null;
		[SerializeField]
		Image sIconWhite = null;
		[SerializeField]
		Image rankWhite = null;
		[SerializeField]
		Image rankWhite2 = null;
		[SerializeField]
		Text skillPointText;

		/// <summary>
		/// When true, AtFull is shown instead of AtNext; StaminaTimeSwap toggles it.
		/// </summary>
		bool isNextStamina = false;
		bool isStaminaFull = false;
		/// <summary>
		/// Set for the length of an UpdateEffect run; UpdateContents returns early while it is set.
		/// </summary>
		bool isUpdateEffectNow = false;
		/// <summary>
		/// Recomputed on each UpdateContents call from the player rank; clicks on the skill-point
		/// button are ignored while it is false.
		/// </summary>
		bool buttonEnable = false;
		/// <summary>
		/// Stamina captured when the recovery button is pressed, used as the count-up start after
		/// healing.
		/// </summary>
		int beforeStamina;

		/// <summary>
		/// Latest current and max stamina from the CombineLatest stream set up in Start.
		/// </summary>
		int current, max;

		[ButtonAttribute("test", "ParticleTest")]
		public int ParticleTest;

		[Header("Test Parameter"), SerializeField]
		public CountUp.STATUS_UPDATE_EFFECT _type = CountUp.STATUS_UPDATE_EFFECT.RANK;
		[SerializeField]
		public int _from = 15;
		[SerializeField]
		public int _to = 20;

		[SerializeField]
		public float stamina_duration = 1.5f;
		[SerializeField]
		public float rank_duration = 0.8f;
		[SerializeField]
		public float rank_fade_duration = 0.3f;
		[SerializeField]
		public float coin_duration = 0.8f;
		[SerializeField]
		public float scale_duration = 0.8f;

		/// <summary>
		/// Particle settings shared by every coin and rank effect; its fadeOut_duration also times
		/// the icon vibration.
		/// </summary>
		CountUp.debug__ param = new CountUp.debug__(1.3f, -15, 30, 0.3f, 0.3f, 0.1f, 0.01f);

		protected override IEnumerator Start()
		{
			// Outside the JP app, both time labels get the same fixed anchored position.
			if (!ApplicationManager.IsJpApp)
			{
				this.AtNext.GetComponent<RectTransform>().SetAnchoredPos(new Vector2(-63.04f, -20.50f));
				this.AtFull.GetComponent<RectTransform>().SetAnchoredPos(new Vector2(-63.04f, -20.50f));
			}

			RecoveryButton.OnClickAsObservable()
				.Do(_ => {
					// Do runs before Subscribe, so the stamina before healing is stored ahead of
					// the heal sequence.
					beforeStamina = current;
				})
				.Subscribe(_ => {
					// The callback runs after healing: it animates from the stored value to the
					// new ap.current and refreshes the header coin count.
					ShopExtensions.StaminaHealSeqence(() => {
						CountUp.CountUpSetting[] data = {
							new CountUp.CountUpSetting(beforeStamina, DATAPOOL.ROOT.userdata.ap.current, CountUp.STATUS_UPDATE_EFFECT.STAMINA)
						};
						UpdateEffect(data)
							.Subscribe()
							.AddTo(this.gameObject);

						SingletonBase<ScreenManager>.Instance.UpdateHeaderStatusCointNum();
					}, gameObject, (int)CONSTPARAM.Screen.KEY_ID.SHOP);
				})
				.AddTo(this.gameObject);

			// Ignored while stamina is full, because UpdateStamina hides both labels then.
			StaminaTimeSwap.OnClickAsObservable()
				.Where(_ => isStaminaFull == false)
				.Subscribe(_ => {
					isNextStamina = !isNextStamina;
					AtNext.SetActive(!isNextStamina);
					AtFull.SetActive(isNextStamina);
				})
				.AddTo(this.gameObject);

			// CombineLatest emits only after both streams have produced a value and then on each
			// change, passing [current, max].
			Observable.CombineLatest(SingletonBase<StaminaManager>.Instance.CurrentStamina, SingletonBase<StaminaManager>.Instance.MaxStamina)
				.Subscribe(values => UpdateStamina(values))
				.AddTo(this.gameObject);

			InitText();

			// The rank gauge spans from the current rank's total_exp to the next rank's. Example:
			// totals of 100 and 250 with exp 180 give remaining 70 and gauge 150, so the bar is
			// filled 80 of 150.
			var curData = DATAPOOL.ROOT.Playerrank.findById(DATAPOOL.ROOT.userdata.rank);
			var rankData = DATAPOOL.ROOT.Playerrank.findById(DATAPOOL.ROOT.userdata.rank + 1);

			CurrentRank.text = curData.ID.ToString();
			var remainingExp = rankData.total_exp - DATAPOOL.ROOT.userdata.exp;
			var gaugeLength = rankData.total_exp - curData.total_exp;
			RemainingExp.text = remainingExp.ToString();
			CodexUtil.SetBarLength(RankBar, gaugeLength - remainingExp, gaugeLength);

			// The first tick comes at zero delay, then one every second; the subscription ends
			// with this GameObject.
			Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1))
				.Subscribe(_ => UpdateContents())
				.AddTo(this.gameObject);

			// SelectMany subscribes to the screen change that each enabled click produces.
			skillPointButton.OnClickAsObservable()
				.Where(_ => buttonEnable)
				.SelectMany(_ =>
				{
					return SingletonBase<ScreenManager>.Instance.SetNextScreen(70);
				})
				.Subscribe()
				.AddTo(gameObject);

			yield break;
		}

		/// <summary>
		/// stamina holds [current, max] in CombineLatest order. Above max the number turns green,
		/// and at or above max stamina counts as full and both timer labels are hidden. For
		/// example, 12/10 is green and full, while 10/10 is white and full.
		/// </summary>
		private void UpdateStamina(IList<int> stamina)
		{
			this.current = stamina[0];
			this.max = stamina[1];

			MaxStamina.text = "/" + this.max.ToString();
			CurrentStamina.text = this.current.ToString();

			CodexUtil.SetBarLength(StaminaBar, current, max);
			if (this.current > this.max)
			{
				CurrentStamina.color = new Color32(109, 239, 130, 255);
			}
			else
			{
				CurrentStamina.color = Color.white;
			}

			if (this.max > this.current)
			{
				this.isStaminaFull = false;
			}
			else
			{
				this.isStaminaFull = true;
				AtNext.SetActive(false);
				AtFull.SetActive(false);
			}
		}

		void OnApplicationPause(bool pauseStatus)
		{
		}

		//UI更新
		public void UpdateContents()
		{
			if (DATAPOOL.ROOT.userdata == null)
			{
				return;
			}

			if (isUpdateEffectNow)
			{
				return;
			}


			var ap = DATAPOOL.ROOT.userdata.ap;
			// The next-recovery label shows ap.timeleft read as a Unix time and formatted mm:ss.
			DateTime ap_next_timeleftdatetime = TimeUtils.Unix2DateTime(ap.timeleft);
			// Number of points still missing to reach max.
			double nowcur = this.max - (double)this.current;

			int ap_sum_timeleft;

			// 全回復までに追加しておく秒を計算用に補正する
			if (ap.timeleft == 180)
			{
				// Seconds to full: the interval for every missing point but one, plus timeleft for
				// the point in progress. For example, 3 missing with interval 300 and timeleft 120
				// gives 720 s, shown as 12:00. When timeleft is 180 it is left out of the sum.
				ap_sum_timeleft = (int)(ap.interval * (nowcur - 1));
			}
			else
			{
				ap_sum_timeleft = (int)(ap.interval * (nowcur - 1) + ap.timeleft);
			}

			int min = ap_sum_timeleft / 60;
			int sec = ap_sum_timeleft % 60;

			// 次回復時間
			NextStaminaTime.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_C, ap_next_timeleftdatetime.ToString("mm:ss"));
			// 全回復時間
			AllStaminaTime.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.SHOP_A_09, min.ToString("D2") + ":" + sec.ToString("D2"));

			//プレイヤーランク
			int playerRank = DATAPOOL.ROOT.userdata.rank;

			int skillPoint = DATAPOOL.ROOT.userdata.skill_point;
			// Skill points above 99 display as 99; the frame shows only when at least one point is
			// held.
			skillPointText.text = string.Format(string.Empty + (skillPoint <= 99 ? skillPoint : 99));
			skillPointWaku.gameObject.SetActive(skillPoint > 0 ? true : false);

			buttonEnable = false;
			var buttonColor = new Color32(76, 76, 76, 255);
			// The skill point button only works from rank 2 upward; below that it is greyed out.
			if (2 <= playerRank)
			{
				buttonEnable = true;
				buttonColor = new Color32(255, 255, 255, 255);
			}

			skillPointButton.interactable = buttonEnable;
			skillPointButton.image.color = buttonColor;
		}

		// 所持通貨UI更新
		public void UpdateCoinNum()
		{
			// Writes the stored coin total directly, with no animation.
			HaveCoinNum.text = UserData.Coin().ToString();
		}

		/// <summary>UI文字の設定</summary>
		public void InitText()
		{
			// Runs the same refresh as the timer, so the texts are filled at once.
			UpdateContents();

			// The coin text is written only when battleResultGetCoin is zero and user data exists;
			// otherwise it keeps its current text.
			if (TemporarilySaved.battleResultGetCoin == 0 && UserData.data != null)
			{
				// 所持通貨
				HaveCoinNum.text = UserData.Coin().ToString();
			}

			// When stamina is not full, the next-recovery label is shown first; isNextStamina is
			// not reset here.
			if(!isStaminaFull)
			{
				AtNext.SetActive(true);
				AtFull.SetActive(false);
			}
		}

		// スクリーン入場時アニメーション
		public IObservable<Unit> ShowAnimationAsync(CodexEnums type)
		{
			return null;
		}

		// スクリーン退場時アニメーション
		public IObservable<Unit> HideAnimationAsync(CodexEnums type)
		{
			return null;
		}

		/// <summary>
		/// Plays one count-up built from the Test Parameter fields.
		/// </summary>
		public void test()
		{
			CountUp.CountUpSetting[] data = {
				new CountUp.CountUpSetting(_from, _to, _type)
			};

			UpdateEffect(data)
			  .Subscribe()
			  .AddTo(this.gameObject);

		}

		public IObservable<Unit> UpdateEffect(CountUp.CountUpSetting[] data)
		{
			// Each UpdateEffectCore call starts part of its work immediately. The flag is cleared
			// only after the returned observable is subscribed and every effect has emitted.
			isUpdateEffectNow = true;
			var tasks = new List<IObservable<Unit>>();

			foreach (var x in data)
			{
				tasks.Add(UpdateEffectCore(x));
			}

			return Observable.WhenAll(tasks)
				.Do(_ => this.isUpdateEffectNow = false);
		}

		/// <summary>
		/// Builds the animation for one setting; NONE and unknown types complete immediately.
		/// </summary>
		IObservable<Unit> UpdateEffectCore(CountUp.CountUpSetting setting)
		{
			CodexUtil.DLog(string.Format("UpdateEffect [type]: {0} ,[from]: {1}, [to]: {2}",
												   setting.type, setting.fromValue, setting.toValue)
			);

			switch (setting.type)
			{
				case CountUp.STATUS_UPDATE_EFFECT.NONE:
					return Observable.ReturnUnit();

				case CountUp.STATUS_UPDATE_EFFECT.STAMINA:
					//現スタミナの値は扱いを統一するためここでは変更しない
					//この場合は、体力回復演出中はbeforeStamina+1が現スタミナとして表示される
					return StaminaHealEffect(setting);

				case CountUp.STATUS_UPDATE_EFFECT.COIN:
					// The coin chain loads the sound and plays the particle. It then starts a text
					// tween from fromValue to toValue that is not waited on, plays the sound,
					// vibrates the icon once and finally writes UserData.Coin().
					var coin = rtCoin.gameObject.Add(resCountUpEffect).GetComponent<CountUpParticle>();
					var task =
						SingletonBase<SePlayer>.Instance.LoadAsync(COIN_SE_ID)
							.SelectMany(a => coin.StartEffect(param))
							.Do(_ => 
							{
								var seq = DOVirtual.Float(setting.fromValue, setting.toValue, coin_duration, value =>
								{
									HaveCoinNum.text = ((int)value).ToString();
								});
								seq.SetEase(Ease.InSine);
							})
							.Do(_ => SingletonBase<SePlayer>.Instance.Play(COIN_SE_ID))
							.SelectMany(_ => coin.VibratoIcon(rtCoin.GetChild(0), 1, param.fadeOut_duration))
							.Do(_ => HaveCoinNum.text = UserData.Coin().ToString());

					return task;

				case CountUp.STATUS_UPDATE_EFFECT.RANK:
					// SelectMany runs the RankUpEffect coroutine once StartEffect emits.
					var rank = rtRank.gameObject.Add(resCountUpEffect).GetComponent<CountUpParticle>();
					return rank.StartEffect(param)
						.SelectMany(_ => RankUpEffect(setting, rank));

				default:
					return Observable.ReturnUnit();
			}
		}

		/// <summary>
		/// Fills the gauge from fromValue/toValue up to full while counting the number up, then
		/// pulses the icon; for example, 20 to 50 starts the bar at 0.4. staminaImgs must hold at
		/// least two images besides gauge and back: index 0 is the white gauge and index 1 the icon
		/// highlight.
		/// </summary>
		IObservable<Unit> StaminaHealEffect(CountUp.CountUpSetting data)
		{
			float beforeGaugeParcent = (float)data.fromValue / (float)data.toValue;

			var staminaImgs = StaminaBar.transform.parent.GetComponentsInChildren<Image>().Where(x => x.name != "gauge" && x.name != "back").ToArray();

			//現在スタミナ数値と白画像を白で初期化
			CurrentStamina.color = Color.white;
			this.StaminaBar.fillAmount = beforeGaugeParcent;
			staminaImgs[0].color = Color.white;
			staminaImgs[0].fillAmount = StaminaBar.fillAmount;

			//アイコンの白をもとのゲージの位置からに変更
			sIconWhite.rectTransform.localScale = Vector3.one;

			var seq = DOTween.Sequence();
			// The bar always ends at 1, whatever toValue is.
			seq.Append(StaminaBar.DOFillAmount(1f, stamina_duration));                                          //通常ゲージ回復
			seq.Join(staminaImgs[0].DOFillAmount(1f, stamina_duration));                                                 //白ゲージ回復
			// The count ends green, the same colour UpdateStamina uses above max.
			seq.Join(DOVirtual.Float(data.fromValue, data.toValue, stamina_duration, value =>                   //獲得スタミナまで回復
			{
				CurrentStamina.text = ((int)value).ToString();
			}).SetEase(Ease.InSine).OnComplete(() => CurrentStamina.color = new Color32(109, 239, 130, 255)));

			seq.Append(staminaImgs[1].DOFade(0.5f, scale_duration / 2f));                                                //アイコンの白を表示
			seq.Join(sIconWhite.rectTransform.DOScale(new Vector3(1.25f, 1.25f, 1f), scale_duration / 2f));       //スケールUP
			seq.Join(sIconWhite.DOFade(1f, scale_duration / 2f));     //スケールUP

			seq.Append(staminaImgs[1].DOFade(0.0f, scale_duration / 2f));                                               //スケールDOWN
			seq.Append(sIconWhite.rectTransform.DOScale(new Vector3(1.5f, 1.5f, 1f), scale_duration / 2f));      //スケールDOWN
			seq.Join(sIconWhite.DOFade(0f, scale_duration / 2f)); // スケールDOWN
			seq.Join(staminaImgs[0].DOFade(0f, scale_duration / 2f)); // スケールDOWN

			return seq.onCompleteAsObservable().AsUnitObservable();
		}

		/// <summary>
		/// fromValue and toValue are experience totals, and before and after are ranks. One
		/// full-gauge pass runs for each rank crossed, then a final partial fill runs for the rank
		/// reached.
		/// </summary>
		IEnumerator RankUpEffect(CountUp.CountUpSetting data, CountUpParticle rank)
		{
			Datapool.Staticdata.Playerrank prevRank = DATAPOOL.ROOT.Playerrank.findById(data.before);
			Datapool.Staticdata.Playerrank nextRank = DATAPOOL.ROOT.Playerrank.findById(data.before + 1);
			Datapool.Staticdata.Playerrank curRank = DATAPOOL.ROOT.Playerrank.findById(data.after);

			int currentExp = data.fromValue;		//再生開始時の経験値

			int rankDiff = data.after - data.before; // 増加したランクの上下数
			bool isLevelUp = rankDiff != 0 ? true : false;

			int gaugeLength = nextRank.total_exp - prevRank.total_exp;
			int remainingExp = nextRank.total_exp - currentExp;
			float per = (float)remainingExp / (float)gaugeLength;

			rankWhite.fillAmount = RankBar.fillAmount;

			SingletonBase<FoxSDKManager>.Instance.ReachPlayerRank(data.before, data.after);

			// The vibration count is rankDiff + 1 on a rank change and otherwise at least 1;
			// before 5 and after 7 give 3. The particle is destroyed when the vibration ends,
			// while the gauge runs in parallel.
			rank.VibratoIcon(rtRank.GetChild(0), Mathf.Max(isLevelUp ? rankDiff + 1 : rankDiff, 1), param.fadeOut_duration)
				.Subscribe(_ => rank.Destroy())
				.AddTo(rank.gameObject);

			// Each pass counts the remaining exp down to 0 and moves currentExp to the threshold,
			// so the next rank starts from its bottom; for example, 180 toward 250 counts 70 down
			// to 0.
			for (var i = data.before; i < data.after; i++)
			{
				prevRank = DATAPOOL.ROOT.Playerrank.findById(i);
				nextRank = DATAPOOL.ROOT.Playerrank.findById(i + 1);

				remainingExp = nextRank.total_exp - currentExp;
				gaugeLength = nextRank.total_exp - prevRank.total_exp;
				per = (float)remainingExp / (float)gaugeLength;
				currentExp = nextRank.total_exp;

				//白ゲージを表示
				rankWhite.color = Color.white;

				yield return RankGaugeEffect(1.0f, nextRank, remainingExp, 0, true);
			}

			// The last fill counts down from the full gauge length to what remains toward rank
			// after + 1.
			nextRank = DATAPOOL.ROOT.Playerrank.findById(data.after + 1);
			remainingExp = nextRank.total_exp - data.toValue;
			gaugeLength = nextRank.total_exp - curRank.total_exp;

			//白ゲージを表示
			rankWhite.color = Color.white;

			// Fraction of the current rank already earned.
			per = (float)(gaugeLength - remainingExp) / (float)gaugeLength;
			yield return RankGaugeEffect(per, nextRank, gaugeLength, remainingExp, false);
		}

		/// <summary>
		/// Tweens the bar and the white overlay to per while counting _from to _to, fades the
		/// overlay, and sets the rank text on the final fade. rank is the next rank, so ID - 1 is
		/// shown unless per reaches 1, which also empties both bars for the next pass.
		/// </summary>
		IEnumerator RankGaugeEffect(float per, Datapool.Staticdata.Playerrank rank, int _from, int _to, bool islevelUp)
		{
			var seq = DOTween.Sequence();
			seq.Append(RankBar.DOFillAmount(per, rank_duration));  //通常ゲージ長さ変更
			seq.Join(rankWhite.DOFillAmount(per, rank_duration));  //白ゲージ長さ変更
			seq.Join(DOVirtual.Float(_from, _to, rank_duration, value =>      //残り経験値数値変更
			{
				RemainingExp.text = ((int)value).ToString();
			}).SetEase(Ease.InSine));
			seq.Append(rankWhite.DOFade(0.0f, rank_fade_duration));             //白ゲージフェードアウト
			// Only full passes flash the second white image.
			if (islevelUp)
			{
				seq.Join(rankWhite2.DOFade(1.0f, rank_fade_duration));          //白ゲージ2フェードイン	
			}

			seq.Append(rankWhite2
				.DOFade(0.0f, rank_fade_duration)
				.OnComplete(() =>
				{
					var levelUp = per >= 1f ? true : false;
					CurrentRank.text = levelUp ? rank.ID.ToString() : (rank.ID - 1).ToString();
					RankBar.fillAmount = rankWhite.fillAmount = levelUp ? 0f : RankBar.fillAmount;
				}));

			// Waits for the whole sequence to finish before the caller continues.
			yield return seq.onCompleteAsObservable().StartAsCoroutine();
		}
	}
}
