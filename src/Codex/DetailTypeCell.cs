/*
 * One selectable personality bonus entry showing its name, shadow and explanation, locked when the
 * guardian's reborn count is below the bonus's required reincarnation count. Awake records the
 * unlocked look so SetData can restore it before deciding the lock, and onClickAsObservable hands
 * this cell to subscribers only while it is unlocked. Callers must run Awake before SetData, since
 * the restore reads fields Awake fills.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Datapool;
using Datapool.Staticdata;
using UniRx;

namespace Codex
{
	public class DetailTypeCell : Object2D
	{
		[SerializeField]
		TextMeshProUGUI TypeName;

		[SerializeField]
		TextMeshProUGUI Shadow;

		[SerializeField]
		GameObject Unlock;

		[SerializeField]
		Text UnlockLevel;

		[SerializeField]
		Text TypeDetail;

		[SerializeField]
		Outline DetailOutline;

		[SerializeField]
		Button SelectButton;

		[SerializeField]
		Sprite DisableSprite;

		[SerializeField]
		Material DisableMat;

		float ENG_TEXT_TRANSLATE = 75.0f;

		Personalitybonus pBonus;
		PlayerGuardianInfo gInfo;

		/// <summary>
		/// Mirrors SelectButton.interactable and is read by the click filter at the moment of each
		/// click.
		/// </summary>
		bool buttonEnable = true;

		// The unlocked look as built; SetData starts from it, so a cell filled again shows what a
		// fresh one would.
		Sprite openSprite;
		Color openButtonColor, openNameColor, openDetailColor, openOutlineColor;
		Material openNameMat;
		/// <summary>
		/// Kept so the shift outside the JP app is applied from the built position: built x 10
		/// gives 85 however many times SetData runs.
		/// </summary>
		Vector2 unlockLevelPosition;

		public Personalitybonus PBonus { get { return pBonus; } }

		protected override void Awake()
		{
			base.Awake();
			openSprite = image.sprite;
			openButtonColor = SelectButton.image.color;
			openNameMat = TypeName.fontSharedMaterial;
			openNameColor = TypeName.color;
			openDetailColor = TypeDetail.color;
			openOutlineColor = DetailOutline.effectColor;
			unlockLevelPosition = UnlockLevel.rectTransform.anchoredPosition;
		}

		public void SetData( Personalitybonus pb, PlayerGuardianInfo guardianInfo )
		{
			// The button is hidden while the cell is refilled and shown again at the end, locked
			// or not.
			SelectButton.gameObject.SetActive(false);
			this.pBonus = pb;
			this.gInfo = guardianInfo;
			this.Unlock.SetActive(false);
			image.sprite = openSprite;
			SelectButton.interactable = buttonEnable = true;
			SelectButton.image.color = openButtonColor;
			TypeName.fontSharedMaterial = openNameMat;
			TypeName.color = openNameColor;
			TypeDetail.color = openDetailColor;
			DetailOutline.effectColor = openOutlineColor;
			TypeName.text = pBonus.name;
			Shadow.text = pBonus.name;
			TypeDetail.text = pBonus.explain;

			// Reborn count 2 against a requirement of 3 locks the cell and shows "3"; equal counts
			// stay unlocked.
			if( gInfo.RebornCountRP.Value < pBonus.reincarnation)
			{
				image.sprite = DisableSprite;
				SelectButton.interactable = buttonEnable = false;
				SelectButton.image.color = new Color32(76, 76, 76, 255);
				Unlock.SetActive(true);
				UnlockLevel.text = pBonus.reincarnation.ToString();
				if (!ApplicationManager.IsJpApp)
				{
					Vector2 anchoredPosition = unlockLevelPosition;
					// Outside the JP app the level text sits 75 units right of where it was built.
					this.UnlockLevel.rectTransform.anchoredPosition = new Vector2(anchoredPosition.x + ENG_TEXT_TRANSLATE, anchoredPosition.y);
				}
				TypeName.fontSharedMaterial = DisableMat;
				TypeName.color = PrimitiveTypeExtensions.CDX_Grey;
				TypeDetail.color = new Color32(122, 122, 122, 255);
				DetailOutline.effectColor = Color.black;
			}
			this.SelectButton.gameObject.SetActive(true);
		}
		public IObservable<DetailTypeCell> onClickAsObservable()
		{
			// TakeUntilDestroy ends the stream when the cell is destroyed, so subscribers need not
			// unsubscribe.
			return SelectButton.OnClickAsObservable().TakeUntilDestroy(this).Where(_ => buttonEnable).Select( _ => this);
		}
	}
}
