/*
 * Shows one battle reward as a treasure box that is either revealed at once or animated open, then
 * fills in the reward's sprite, material, name and a bonus-type badge. SetReward and
 * SetRewardAsync share the setup. OnEndAnime does the reveal and then emits once and completes its
 * subject; SetRewardAsync waits on that subject, and other code can watch it through
 * OnEndAnimSubject.
 */
namespace Codex
{
	using UnityEngine;
	using UnityEngine.UI;

	using System.Collections;
	using UniRx;

	public class BattleRewardObject : Object2D
	{
		private const int SE_ID = 226;

		[SerializeField]
		private GameObject treasureBoxSitaji;

		[SerializeField]
		private Image treasureBox;

		[SerializeField]
		private Image rewardTypeImage;

		[SerializeField]
		private Image itemImage;

		[SerializeField]
		private Text nameText;

		[SerializeField]
		private GameObject nameTextBase;

		[SerializeField]
		[ReadOnly]
		private BattleRewardData rewardData;

		[SerializeField]
		private UnityAnimationBase _animeBase;

		[SerializeField]
		private Text itemNumText;

		/// <summary>
		/// Emits one value and then completes when the reveal finishes; a subscriber arriving after
		/// that receives only the completion, with no value.
		/// </summary>
		Subject<Unit> onEndAnimSubject = new Subject<Unit>();

		public IObservable<Unit> OnEndAnimSubject()
		{
			return this.onEndAnimSubject.AsObservable();
		}

		public void SetReward(BattleRewardData reward)
		{
			rewardData = reward;
			Sprite treasureBoxSp = reward.TreasureBox();
			treasureBox.sprite = treasureBoxSp;

			// Quest rewards skip the animation: the reveal runs at once, and the box base is
			// switched back on afterwards because OnEndAnime hides it.
			if (rewardData.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_QUEST)
			{
				itemImage.enabled = true;
				OnEndAnime();
				treasureBoxSitaji.SetActive(true);
			}
			else
			{
				// Other reward types enable the animator only after the sound with the id that
				// OnEndAnime plays has finished loading.
				SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID)
				.Subscribe(_ => { _animeBase.animator.enabled = true; })
				.AddTo(this);
			}
		}

		public IEnumerator SetRewardAsync(BattleRewardData reward)
		{
			rewardData = reward;
			Sprite treasureBoxSp = reward.TreasureBox();
			treasureBox.sprite = treasureBoxSp;

			if (rewardData.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_QUEST)
			{
				itemImage.enabled = true;
				OnEndAnime();
				treasureBoxSitaji.SetActive(true);
			}
			else
			{
				yield return SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID).StartAsCoroutine();
				_animeBase.animator.enabled = true;
			}

			// For quest rewards the subject has already completed, so this wait ends at once;
			// otherwise it lasts until OnEndAnime runs.
			yield return OnEndAnimSubject().StartAsCoroutine();
		}

		private void OnEndAnime()
		{
			SingletonBase<SePlayer>.Instance.Play(SE_ID);
			treasureBoxSitaji.SetActive(false);
			// The nameplate is the default label; a quest reward of type DROP replaces it with
			// Name(), and HOST writes the nameplate again after showing its base.
			nameText.text = rewardData.nameplate;
			rewardTypeImage.enabled = true;
			itemImage.sprite = rewardData.Sprite();
			itemImage.material = rewardData.Material();
			itemImage.enabled = true;
			if(rewardData.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_POINT)
			{
				itemNumText.enabled = true;
				itemNumText.text = rewardData.NumStr();
			}
			// Each bonus type picks its own badge sprite. DROP hides the badge instead, and an
			// unknown type only logs, leaving the badge enabled with whatever sprite it already
			// had.
			switch (rewardData.battleRewardType)
			{
				case BattleRewardType.CLEAR:
					rewardTypeImage.sprite = SpriteLoader.loadSprite("result_item_bonus_sitaji0");
					break;
				case BattleRewardType.DROP:
					rewardTypeImage.enabled = false;
					if (rewardData.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_QUEST)
					{
						nameText.text = rewardData.Name();
						nameTextBase.SetActive(true);
						nameTextBase.GetComponent<Image>().sprite = SpriteLoader.loadSprite("result_item_itemname_sitaji");
					}
					break;
				case BattleRewardType.FIRST_CLEAR:
					rewardTypeImage.sprite = SpriteLoader.loadSprite("result_item_bonus_sitaji3");
					break;
				case BattleRewardType.HOST:
					rewardTypeImage.sprite = SpriteLoader.loadSprite("result_item_bonus_sitaji4");
					nameTextBase.SetActive(true);
					nameText.text = rewardData.nameplate;
					break;
				case BattleRewardType.NO_CONTINE:
					rewardTypeImage.sprite = SpriteLoader.loadSprite("result_item_bonus_sitaji2");
					break;
				case BattleRewardType.SPEED_CLEAR:
					rewardTypeImage.sprite = SpriteLoader.loadSprite("result_item_bonus_sitaji1");
					break;
				case BattleRewardType.FIRST_SPEED_CLEAR:
					rewardTypeImage.sprite = SpriteLoader.loadSprite("result_item_bonus_sitaji6");
					break;
				default:
					CodexUtil.DLog("default = " + rewardData);
					break;
			}
			onEndAnimSubject.OnNext(Unit.Default);
			onEndAnimSubject.OnCompleted();
		}
	}
}
