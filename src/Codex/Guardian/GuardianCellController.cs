using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;

namespace Codex
{
	/// <summary>
	/// A guardian thumbnail cell: icon, level, quest icon and deck mark; a tap emits the cell.
	/// The thumbnail's sheet must be loaded first (ThumbnailSpriteBatchLoader).
	/// </summary>
	public class GuardianCellController : Object2D
	{
		[SerializeField] Image thumbnail;
		[SerializeField] GameObject levelContainer;
		[SerializeField] Text levelText;
		[SerializeField] Image questIcon;
		[SerializeField] Sprite[] questIconSprites;
		[SerializeField] GameObject deckMark;
		[SerializeField] Button button;

		public PlayerGuardianInfo GuardianInfo { get; private set; }

		/// <summary>
		/// Master data only (an enemy): no level is shown.
		/// </summary>
		public void SetPlayerGuardian( Player_guardian sd )
		{
			thumbnail.sprite = sd.thumbnail();
			thumbnail.material = sd.Material();
			levelContainer.SetActive(false);
			SetDeckMark(false);
		}

		public void SetPlayerGuardian( PlayerGuardianInfo info )
		{
			SetPlayerGuardian( info.sd );
			GuardianInfo = info;
			levelText.text = info.Level.ToString();
			levelContainer.SetActive(true);
		}

		/// <summary>
		/// 0 hides the icon; type n shows questIconSprites[n-1].
		/// </summary>
		public void SetQuestIcon( int type )
		{
			questIcon.gameObject.SetActive( type > 0 );
			if( type > 0 )
			{
				questIcon.sprite = questIconSprites[type - 1];
			}
		}

		public void SetDeckMark( bool inDeck )
		{
			deckMark.SetActive( inDeck );
		}

		public IObservable<GuardianCellController> OnClickAsObservable()
		{
			return button.OnClickAsObservable().Select( _ => this );
		}
	}
}
