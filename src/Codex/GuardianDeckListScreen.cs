using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using Unity.Linq;
using DG.Tweening;
using UniRx;
using CONSTPARAM;

namespace Codex
{
	/// <summary>
	/// Screen for choosing the guardian that fills one column of a deck; the chosen cell is sent to
	/// the server and the screen backs out.
	/// </summary>
	public class GuardianDeckListScreen : ScreenBase
	{
		#region Field
		[SerializeField]
		private GameObject guardianListPrefab = null;

		GuardianListCommon guardianList;

		PlayerGuardianInfo guardian;

		bool isSending = false;

		[HideInInspector]
		public GuardianDeckScreen deckScreen = null;
		#endregion

		#region Method
		public int columnIndex { get; set; }
		public int deckIndex { get; set; }

		protected override IEnumerator BeforeInitializeScreen( IObservable<Unit> initialRequestDataAsObservable )
		{
			var listObj = gameObject.Add( guardianListPrefab, TransformCloneType.KeepOriginal, true );
			guardianList = listObj.GetComponent<GuardianListCommon>();
			guardianList.IsDeck = true;

			// SelectMany runs one MakeDialog coroutine per click; a tap while a formation request
			// is in flight is dropped, so one pick sends one request and backs out once.
			guardianList.OnClickAsObservable()
				.Where( _ => !isSending )
				.SelectMany( cell => MakeDialog(cell) )
				.Subscribe()
				.AddTo( this );

			// deckIndex must be set before this runs, since the list is built for that deck here.
			yield return guardianList.CreateScreenAsync( false, deckIndex, null ).StartAsCoroutine();

			yield break;
		}


		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		private IEnumerator MakeDialog( GuardianCellController cell )
		{
			SingletonBase<TutorialController>.Instance.NextShow();
			// On deck 1, picking the guardian already in the leader slot while the target column
			// is empty shows UNSET_LEADER_GUARDIAN and sends nothing.
			if( deckIndex == 1 )
			{
				string[] formationData = UserData.formation;
				if( formationData.NullOrEmpty() == false && formationData[0] == cell.GuardianInfo.uniqueId )
				{
					// columnIndex is 1-based here, so column 1 reads formationData[0].
					if( formationData[ columnIndex -1 ] == String.Empty )
					{
						yield return ObservableDialog.Create(Dialogcommon.ENUM_ID.UNSET_LEADER_GUARDIAN).Do( _ => { SingletonBase<ScreenManager>.Instance.CloseDialog(); } ).StartAsCoroutine();
						yield break;
					}
				}
			}
			// deckIndex is 1-based on this screen; the request takes it as deckIndex-1. A refused
			// request leaves the screen open for another pick.
			isSending = true;
			yield return ObservableJRpc.GuardianSetformation( deckIndex-1, deckIndex-1, columnIndex, cell.GuardianInfo.uniqueId ).StartAsCoroutine( null, _ => isSending = false );
			if( isSending == false ) yield break;
			SingletonBase<ScreenManager>.Instance.OnBackPressed();
			// The deck screen refresh is started without waiting, after the back press has already
			// closed this screen.
			Observable.FromCoroutine( () =>  deckScreen.resetDeckGuardian(), false ).StartAsCoroutine();
			yield break;
		}

		public void SetInfo(PlayerGuardianInfo before)
		{
			guardian = before;
		}

		protected override void ScreenAnimated()
		{
			base.ScreenAnimated();
			SingletonBase<TutorialController>.Instance.NextShow();
		}
		#endregion
	}
}
