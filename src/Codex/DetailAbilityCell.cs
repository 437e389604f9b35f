/*
 * Fills one ability row from a static ability record: name and shadow text, description, an icon
 * and label chosen by ability kind, one MP cost marker per point of cost, and a locked look when
 * an unlock level is given. SetData is the only entry point and clears nothing it set before, so
 * each call appends further MP markers to those already there.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Unity.Linq;
using Datapool;
using CONSTPARAM;

namespace Codex
{
	public class DetailAbilityCell : MonoBehaviour
	{
		[SerializeField]
		Image element;

		[SerializeField]
		TextMeshProUGUI abiName;

		[SerializeField]
		TextMeshProUGUI abiShadow;

		[SerializeField]
		Image abiType;

		[SerializeField]
		Image unlock;

		[SerializeField]
		GameObject AbiNew;

		[SerializeField]
		Text unlockLevel;

		[SerializeField]
		Text abiDetail;

		[SerializeField]
		Outline olDetail;

		[SerializeField]
		GameObject costContainer;

		[SerializeField]
		Material NormalAbiMat;

		[SerializeField]
		Material SpAbiMat;

		[SerializeField]
		Material DisableMat;

		[SerializeField]
		Sprite passiveLabel;

		[SerializeField]
		Sprite spLabel;

		[SerializeField]
		GameObject Mp;

		float ENG_TEXT_TRANSLATE = 65.0f;
		IEnumerator Start()
		{
			yield break;
		}

		public void SetData(Datapool.Staticdata.Ability abi, int level, bool isNew=false )
		{
			abiName.text = abi.name;
			abiShadow.text = abi.name;
			abiDetail.text = abi.description;

			if( AbiNew != null ) AbiNew.SetActive( isNew );
			
			// Passive is tested first, so an ability flagged both passive and special gets the
			// passive label, the buff icon and the normal material.
			if( abi.is_passive == 1 )
			{
				abiType.enabled = true;
				abiType.sprite = passiveLabel;
				element.sprite = StaticDataExt.BuffIconSprite(abi);
				abiName.fontSharedMaterial = NormalAbiMat;
			}
			else if( abi.is_special == 1)
			{
				abiType.enabled = true;
				element.sprite = StaticDataExt.ActionSprite(abi);
				abiType.sprite = spLabel;
				abiName.fontSharedMaterial = SpAbiMat;
			}
			else
			{
				// A plain active ability hides the label and leaves the name's font material as it
				// was.
				abiType.enabled = false;
				element.sprite = StaticDataExt.ActionSprite(abi);
			}

			// Unity.Linq Add clones the Mp object as a child of costContainer; a consume_mp of 3
			// yields three markers, and zero or less yields none.
			for( int i = 0; i < abi.consume_mp; i++)
			{
				costContainer.Add(Mp);
			}

			// -1 means unlocked; any other value is the unlock level, which hides the cost and
			// overrides the material set above with DisableMat in grey.
			if( level != -1)
			{
				unlock.gameObject.SetActive(true);
				costContainer.SetActive(false);
				unlockLevel.text = TextLocalize.CreateText(Screen_text.ENUM_ID.GUARDIAN_STATUS_C_01,level);
				abiName.fontSharedMaterial = DisableMat;
				abiName.color = PrimitiveTypeExtensions.CDX_Grey;
			}
			else
			{
				unlock.gameObject.SetActive(false);
			}
		}
	}
}
