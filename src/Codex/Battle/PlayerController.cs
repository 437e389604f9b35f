// One party member's panel in battle: name, HP/SP bars, MP, status icons and texts, target and
// hate marks, turn raise, damage and heal numbers, chat stamps.
using System.Collections;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using Datapool;
using Datapool.Staticdata;
using cdx.battle.v20150427;
using Codex.HadesPage.Battle.Effects;

namespace Codex.HadesPage.Battle.UI
{
	public class PlayerController : Object2D
	{
		/// <summary>
		/// The acting guardian's panel rises this many units above its layout position.
		/// </summary>
		const float UP_OFFSET = 20f;

		public int guardianIndex;

		[SerializeField] Text nameText;
		[SerializeField] Slider hpBar;
		[SerializeField] Text hpText;
		[SerializeField] Slider spBar;
		[SerializeField] PlayerMpController mpController;
		[SerializeField] BuffIconController buffIconController;
		[SerializeField] GameObject buffTextRes;
		[SerializeField] GameObject damageTextRes;
		[SerializeField] GameObject goodJobRes;
		[SerializeField] GameObject targetingFxRes;
		[SerializeField] Image targetMark;
		[SerializeField] GameObject hateIcon;
		[SerializeField] GameObject thinkingImage;
		[SerializeField] GameObject spEffect;

		float baseY;
		bool isUp;

		public PlayerGuardian_Net PlayerGuardian { get; set; }
		public bool IsUp { get { return isUp; } }

		protected override void Awake()
		{
			base.Awake();
			// The layout position is read once here, so Up and Down always move relative to it and
			// repeated calls never stack.
			baseY = rect.anchoredPosition.y;
		}

		public IObservable<Unit> OnPointerClickAsObservable()
		{
			return GetComponent<Button>().OnClickAsObservable();
		}

		public void SetPlayerGuardian(PlayerGuardian_Net guardian)
		{
			// This must be set first: the setters below write into it and read hp_max and sp_max
			// from it.
			PlayerGuardian = guardian;
			guardianIndex = guardian.index;
			SetNamePlate(guardian.name);
			SetNewHp(guardian.hp);
			SetNewSP(guardian.sp);
			SetMp(guardian.mp);
		}

		public void SetNamePlate(string name)
		{
			nameText.text = name;
		}

		public void SetCurrentState(SingleTurnbattleLogs.currentGuardianState state)
		{
			SetNewHp(state.hp);
			SetNewSP(state.sp);
			SetMp(state.mp);
			// Icons are cleared first so they match the state's buff list exactly; a null list
			// leaves no icons.
			RemoveAll();
			foreach (var id in state.buffs ?? new int[0])
				AddIcon(DATAPOOL.ROOT.Ability.findById(id));
		}

		/// <summary>Sets HP at once; HP_UP and HP_DOWN animate the bar.</summary>
		public void SetNewHp(int hp)
		{
			PlayerGuardian.hp = hp;
			// For example, 150 of 600 HP puts the bar at 0.25.
			hpBar.value = (float)hp / PlayerGuardian.hp_max;
			hpText.text = hp.ToString();
		}

		public void HP_UP(int before, int after) { AnimateHp(before, after); }
		public void HP_DOWN(int before, int after) { AnimateHp(before, after); }

		void AnimateHp(int before, int after)
		{
			// The HP value and text jump to the new amount at once; only the bar moves, over 0.5
			// s. For example, 600 to 300 of 600 moves it from 1 to 0.5.
			PlayerGuardian.hp = after;
			float max = PlayerGuardian.hp_max;
			hpText.text = after.ToString();
			LeanTween.value(hpBar.gameObject, before / max, after / max, 0.5f)
				.setOnUpdate((float v) => hpBar.value = v);
		}

		/// <summary>A critical SP gain also shows the critical label.</summary>
		public void SetNewSP(int sp, bool critical = false)
		{
			PlayerGuardian.sp = sp;
			spBar.value = (float)sp / PlayerGuardian.sp_max;
			if (critical)
				AddStateText(SpriteLoader.loadSprite("battle_damage_moji2"));
		}

		public void SetMp(int mp)
		{
			PlayerGuardian.mp = mp;
			mpController.SetMp(mp);
		}

		public void MpDamage(GameObject res, CDXTimeLine t)
		{
			var obj = gameObject.Add(res);
			// This shows the MP lost, as a number that floats 40 units up over 0.8 s and is
			// destroyed after 1 s.
			obj.GetComponent<Text>().text = "-" + t.what;
			var rt = obj.GetComponent<RectTransform>();
			LeanTween.move(rt, rt.anchoredPosition + new Vector2(0, 40), 0.8f);
			Destroy(obj, 1.0f);
			SetMp(t.After());
		}

		public void SetDamage(CDXTimeLine t)
		{
			gameObject.Add(damageTextRes).GetComponent<DamageTextController>().CreateDamageText(t, PlayerGuardian);
		}

		public void HealEvent(int amount, bool critical)
		{
			var text = gameObject.Add(damageTextRes).GetComponent<DamageTextController>();
			text.SetDamage(amount, guardianIndex, 2);
			// Heal numbers are destroyed here after 1.4 s; SetDamage does not destroy its text.
			Destroy(text.gameObject, 1.4f);
			if (critical)
				AddStateText(SpriteLoader.loadSprite("battle_damage_moji2"));
		}

		GameObject AddStateText(Sprite sprite)
		{
			var obj = gameObject.Add(buffTextRes);
			obj.GetComponent<Image>().sprite = sprite;
			return obj;
		}

		/// <summary>The buff/debuff and abnormality labels of an ability that hit this guardian.</summary>
		public void AppendText(Ability abi)
		{
			if (abi.IsBuffDebuff())
				AddStateText(abi.BuffTextSprite());
			// A buff/debuff with a nonzero proc shows both labels.
			if (abi.proc != 0)
				AddStateText(abi.AbnormalityTextSprite());
		}

		public void AppendMpUseZero()
		{
			AddStateText(SpriteLoader.loadSprite("battle_state_moji_mp0"));
		}

		public void AbilityResistedEffect(int param_id)
		{
			// 0 and -1 show no label. Any other id picks its sprite by name, so 3 gives
			// "battle_state_moji3".
			if (param_id != 0 && param_id != -1)
				AddStateText(SpriteLoader.loadSprite("battle_state_moji" + param_id));
		}

		/// <summary>A last-stand ability kept the guardian up: its label shows.</summary>
		public void AbLastStand(int abilityId)
		{
			AppendText(DATAPOOL.ROOT.Ability.findById(abilityId));
		}

		public BuffIconController BuffController() { return buffIconController; }
		public void AddIcon(Ability abi) { buffIconController.AddIcon(abi); }
		public void RemoveAll() { buffIconController.RemoveAll(); }

		/// <summary>A seal ended: MP is drawn unsealed again.</summary>
		public void RemoveIcon(int abilityId)
		{
			buffIconController.RemoveIcon(abilityId);
			if (DATAPOOL.ROOT.Ability.findById(abilityId).IsSeal())
				mpController.SealedMarkDisable();
		}

		/// <summary>A seal that hit this guardian draws its MP with the sealed sprites.</summary>
		public void SearedCheck(Ability abi)
		{
			if (abi.IsSeal())
				mpController.SealedMark();
		}

		/// <summary>selectable: one partner is to be picked, else the mark just shows who is hit.</summary>
		public void ShowTargetMark(bool selectable)
		{
			targetMark.sprite = SpriteLoader.loadSprite(selectable ? "battle_target_select" : "battle_target");
			targetMark.gameObject.SetActive(true);
		}

		public void HideTargetMark()
		{
			targetMark.gameObject.SetActive(false);
		}

		public void ShowGoodJob(int id)
		{
			var obj = gameObject.Add(goodJobRes);
			// The stamp id picks the sprite by name. The stamp goes after 2 s.
			obj.GetComponent<Image>().sprite = SpriteLoader.loadSprite("battle_chat_stamp" + id);
			Destroy(obj, 2.0f);
		}

		public void CreateHateIcon() { hateIcon.SetActive(true); }
		public void RemoveHateTargetIcon() { hateIcon.SetActive(false); }

		public IEnumerator GenerateSpecialActionTargetingFx(int who)
		{
			return BattleEffects.PlayOnce(gameObject, targetingFxRes);
		}

		/// <summary>The acting guardian's panel rises and shows it is thinking.</summary>
		public void UpAnimation()
		{
			isUp = true;
			thinkingImage.SetActive(true);
			LeanTween.move(rect, new Vector2(rect.anchoredPosition.x, baseY + UP_OFFSET), 0.2f);
		}

		public void DownAnimation()
		{
			isUp = false;
			// The thinking image stays up; ThinkingImageDisable hides it.
			LeanTween.move(rect, new Vector2(rect.anchoredPosition.x, baseY), 0.2f);
		}

		public void ThinkingImageDisable()
		{
			thinkingImage.SetActive(false);
		}

		public void PlaySpEffect(Vector3 buttonPos)
		{
			// The effect is moved to the button's world position, not a local one.
			spEffect.transform.position = buttonPos;
			spEffect.SetActive(true);
		}

		public void StopSpEffect()
		{
			spEffect.SetActive(false);
		}
	}
}
