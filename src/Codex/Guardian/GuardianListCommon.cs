using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Unity.Linq;
using UniRx;
using Datapool;

namespace Codex
{
	/// <summary>
	/// The list of the player's guardians as cells; with IsDeck set, the cells of the guardians in
	/// the given deck are marked.
	/// </summary>
	public class GuardianListCommon : Object2D
	{
		[SerializeField] GameObject container;
		[SerializeField] GameObject resGuardianCell;

		Subject<GuardianCellController> clicked = new Subject<GuardianCellController>();

		public bool IsDeck { get; set; }

		public IObservable<GuardianCellController> OnClickAsObservable()
		{
			return clicked;
		}

		/// <summary>
		/// Builds one cell per guardian the player has, minus exclude (may be null). clear removes
		/// the cells of an earlier build; deckIndex is 1-based.
		/// </summary>
		public IObservable<Unit> CreateScreenAsync( bool clear, int deckIndex, IEnumerable<PlayerGuardianInfo> exclude )
		{
			return Observable.FromCoroutine( () => CreateList(clear, deckIndex, exclude) );
		}

		IEnumerator CreateList( bool clear, int deckIndex, IEnumerable<PlayerGuardianInfo> exclude )
		{
			if( clear )
			{
				container.Children().Destroy();
			}
			var guardians = DATAPOOL.ROOT.HaveGuardians().Where( g => exclude == null || !exclude.Contains(g) ).ToArray();
			yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite( guardians.Select( g => g.sd.ID ).Distinct().ToArray(), GuardianThumnailType.Icon, this ).StartAsCoroutine();

			var inDeck = IsDeck ? UserData.getDeck(deckIndex).Where( g => g != null ).Select( g => g.uniqueId ).ToArray() : new string[0];
			foreach( var g in guardians )
			{
				var cell = container.Add(resGuardianCell).GetComponent<GuardianCellController>();
				cell.SetPlayerGuardian(g);
				cell.SetDeckMark( inDeck.Contains(g.uniqueId) );
				cell.OnClickAsObservable().Subscribe( clicked.OnNext ).AddTo(cell);
			}
		}
	}
}
