using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Deck editing screen (key 24): one cell per deck slot. Argument is the 0-based deck index,
	/// else the last used deck. Tapping a slot opens the pick list (key 25) for that column.
	/// </summary>
	public class GuardianDeckScreen : ScreenBase
	{
		[SerializeField] GuardianCellController[] columns = new GuardianCellController[0];
		[SerializeField] Button[] columnButtons = new Button[0];

		int deckIndex;

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override IEnumerator BeforeInitializeScreen( IObservable<Unit> initialRequestDataAsObservable )
		{
			var arg = Argument as int?;
			deckIndex = arg != null ? (int)arg + 1 : UserData.deckIndex;
			for( int i = 0; i < columnButtons.Length; i++ )
			{
				var column = i + 1;
				columnButtons[i].OnClickAsObservable().Subscribe( _ => OpenDeckList(column) ).AddTo(this);
			}
			yield return resetDeckGuardian();
		}

		/// <summary>
		/// The list builds for its deck in its own lifecycle, which starts on a later frame, so
		/// its fields are set right after the push.
		/// </summary>
		void OpenDeckList( int column )
		{
			SingletonBase<ScreenManager>.Instance.PushScreen(25).Subscribe();
			var list = (GuardianDeckListScreen)SingletonBase<ScreenManager>.Instance.CurrentScreen;
			list.deckIndex = deckIndex;
			list.columnIndex = column;
			list.deckScreen = this;
		}

		/// <summary>
		/// Redraws the slots from UserData.getDeck(deckIndex) (1-based); empty slots are hidden.
		/// </summary>
		public IEnumerator resetDeckGuardian()
		{
			var deck = UserData.getDeck(deckIndex);
			yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite( deck.Where( g => g != null ).Select( g => g.sd.ID ).ToArray(), GuardianThumnailType.Icon, this ).StartAsCoroutine();
			for( int i = 0; i < columns.Length; i++ )
			{
				var g = i < deck.Length ? deck[i] : null;
				columns[i].gameObject.SetActive( g != null );
				if( g != null )
				{
					columns[i].SetPlayerGuardian(g);
				}
			}
		}
	}
}
