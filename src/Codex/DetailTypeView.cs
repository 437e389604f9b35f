using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;
using TMPro;

namespace Codex
{
	/// <summary>
	/// Shows the current personality and, for the player's own non-helper guardians, a cell for
	/// every other personality.
	/// </summary>
	public class DetailTypeView : Object2D
	{
		[SerializeField]
		TextMeshProUGUI TypeName;

		[SerializeField]
		TextMeshProUGUI Shadow;

		[SerializeField]
		Text DetailText;

		[SerializeField]
		GameObject Arrow;

		[SerializeField]
		GameObject MessageBack;

		[SerializeField]
		GameObject layoutContants;

		[SerializeField]
		GameObject resTypeCell;

		[SerializeField]
		GameObject resPersonalChangeDialog;

		List<DetailTypeCell> types  = new List<DetailTypeCell>();
		List<GameObject> details  = new List<GameObject>();

		public void SetData( PlayerGuardianInfo data, bool isFriend )
		{
			TypeName.text = data.PersonalNameRP.Value;
			Shadow.text = data.PersonalNameRP.Value;
			DetailText.text = data.PersonalityBonus.explain;

			if( data.isHelper || isFriend )
			{
				Arrow.SetActive(false);
				MessageBack.SetActive(false);
			}
			else
			{
				// The current personality is left out, so cell i matches the i-th entry of this
				// filtered list.
				var infos = DATAPOOL.ROOT.Personalitybonus.Values.Where( x => x.ID != data.PersonalId ).ToArray();
				foreach(var pInfo in infos)
				{
					var cell = layoutContants.Add(resTypeCell).GetComponent<DetailTypeCell>();
					cell.SetData( pInfo, data );
					types.Add(cell);
				}

				// Click, dialog, chosen id and server call form one chain; the reply redraws the
				// view. A call given up on the error dialog ends only itself, so later taps still work.
				types.Select( x => x.onClickAsObservable() )
					.Merge()
					.SelectMany( cell => SingletonBase<ScreenManager>.Instance.ShowDialog(resPersonalChangeDialog, new PersonalChangeDialogInfo(data, cell.PBonus)).Select( go => go.GetComponent<PersonalChangeDialog>() ) )
					.SelectMany( dialog => dialog.onClickButton() )
					.SelectMany( id => ObservableJRpc.GuardianPersonal( data.uniqueId, id ).CatchIgnore( (Exception _) => { } ) )
					.Subscribe( gd => UpdateView(gd) )
					.AddTo( gameObject );
			}
		}

		private void UpdateView(PlayerGuardianInfo pInfo)
		{
			var pBonus = DATAPOOL.ROOT.Personalitybonus.findById( pInfo.PersonalId );
			TypeName.text = pBonus.name;
			Shadow.text = pBonus.name;
			DetailText.text = pBonus.explain;

			// Filtered again with the new PersonalId, so cells are reused in order and each is filled
			// again.
			var infos = DATAPOOL.ROOT.Personalitybonus.Values.Where( x => x.ID != pInfo.PersonalId ).ToArray();
			foreach( var item in infos.Indexed() )
			{
				types[ item.Index ].SetData( item.Element, pInfo );
			}
		}
	}
}
