using UnityEngine;
using UnityEngine.UI;
using Codex.Api;

namespace Codex
{
	/// <summary>
	/// One column of the single-play deck select: name, level, helper mark, AI icon, and a loading
	/// mark until the guardian's model is in place.
	/// </summary>
	public class GuardianDeckCell2 : MonoBehaviour
	{
		[SerializeField] GameObject infoContainer;
		[SerializeField] Text nameText;
		[SerializeField] Text levelText;
		[SerializeField] GameObject helperMark;
		[SerializeField] Text helperName;
		[SerializeField] GameObject loading;
		[SerializeField] Image aiIcon;

		bool aiVisible;
		int cellIndex;

		public PlayerGuardianInfo Guardian { get; private set; }

		public void SetCellIndex( int index )
		{
			cellIndex = index;
		}

		/// <summary>
		/// The icon of AI n is the sprite "aichat_icon{n+1}" (BATTLEPARTS_AICHAT sheet).
		/// </summary>
		public void SetUpdateAI( int ai )
		{
			aiIcon.sprite = SpriteLoader.loadSprite( "aichat_icon" + (ai + 1) );
		}

		public void SetVisibleAI( bool visible )
		{
			aiVisible = visible;
			aiIcon.gameObject.SetActive( visible && Guardian != null );
		}

		public void unsetGuardian()
		{
			Guardian = null;
			infoContainer.SetActive(false);
			helperMark.SetActive(false);
			loading.SetActive(false);
			aiIcon.gameObject.SetActive(false);
		}

		/// <summary>
		/// gd and user are given for the helper's column only.
		/// </summary>
		public void setGuardianInfo( PlayerGuardianInfo info, helper_gd_t gd = null, helper_list_t user = null )
		{
			unsetGuardian();
			if( info == null ) return;
			Guardian = info;
			nameText.text = info.sd.name;
			levelText.text = info.Level.ToString();
			infoContainer.SetActive(true);
			helperMark.SetActive( gd != null );
			helperName.text = user != null ? user.name : "";
			loading.SetActive(true);
			SetVisibleAI( aiVisible );
		}

		public void LoadedSetting()
		{
			loading.SetActive(false);
		}
	}
}
