/*
 * Shows a guardian's EX ability and passives in cells already placed under the layout, then fills
 * the parameter panel. SetData collects descendants whose names end with "Cell" and carry
 * DetailAbilityCell, hides them all, and shows only those it fills.
 */
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;

namespace Codex
{
	public class DetailStatusView : Object2D
	{
		[SerializeField]
		GameObject layoutContants;

		[SerializeField]
		GuardianParam guardianParam;

		[SerializeField]
		Button exButton;
		[SerializeField]
		Button abiButton;
		[SerializeField]
		Button abi2Button;


		List<DetailAbilityCell> abilitys = new List<DetailAbilityCell>();
		List<GameObject> details = new List<GameObject>();

		PlayerGuardianInfo guardian;

		protected override IEnumerator Start()
		{
			yield break;
		}


		public void SetData( PlayerGuardianInfo data, bool[] isNew )
		{
			this.guardian = data;

			//抽出
			this.abilitys = layoutContants.Descendants().Where( go => go.name.EndsWith("Cell") ).OfComponent<DetailAbilityCell>().ToList();
			// Objects named "Detail" under those cells, in the order SkilOpen indexes them by
			// target.
			this.details = this.abilitys.Select( x => x.gameObject ).Descendants().Where( go => go.name.Equals("Detail") ).ToList();
			this.abilitys.ForEach( x => x.gameObject.SetActive(false) );

			var exAbi = data.ExAbility;
			// Cell 0 always holds the EX ability; -1 keeps it unlocked.
			abilitys[0].SetData( exAbi, -1, isNew[0] );
			abilitys[0].gameObject.SetActive(true);

			var psvs = data.PsvAbility();
			// Passive i goes to cell i+1, so the layout needs one more cell than there are
			// passives, and isNew as many entries.
			foreach( var item in psvs.Indexed() )
			{
				abilitys[item.Index+1].SetData( item.Element, -1, isNew[item.Index+1] );
				abilitys[item.Index+1].gameObject.SetActive(true);
			}

			guardianParam.SetData(data);
		}

		private void SkilOpen( int target, bool value )
		{
			if( value)
			{ 
				this.details[target].SetActive(true);
			}
			else
			{
				this.details[target].SetActive(false);
			}
		}
	}
}
