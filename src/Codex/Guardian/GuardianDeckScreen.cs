using System.Collections;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Deck editing screen (key 24): one cell per deck slot. Argument is the 0-based deck index,
	/// else the last used deck.
	/// </summary>
	public class GuardianDeckScreen : ScreenBase
	{
		[SerializeField] GuardianCellController[] columns = new GuardianCellController[0];

		int deckIndex;

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override IEnumerator BeforeInitializeScreen( IObservable<Unit> initialRequestDataAsObservable )
		{
			var arg = Argument as int?;
			deckIndex = arg != null ? (int)arg + 1 : UserData.deckIndex;
			yield return resetDeckGuardian();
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
