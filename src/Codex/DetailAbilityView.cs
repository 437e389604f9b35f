/*
 * Builds one ability cell per learnable ability of a guardian from a prefab, passing its learn
 * level and new flag, and hides passive and special ones.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Linq;
using UniRx;
using Datapool;

namespace Codex
{
	public class DetailAbilityView : Object2D
	{
		[SerializeField]
		GameObject layoutContants;
		[SerializeField]
		GameObject resAbilityCell;

		List<DetailAbilityCell> abilitys = new List<DetailAbilityCell>();


		public void SetData( PlayerGuardianInfo data, bool[] isNew )
		{
			var lAbi = data.newAbility;
			

			// Index 0 of newAbility gets no cell, and isNew must be at least as long as
			// newAbility.
			for( int i = 1; i < lAbi.Length; i++)
			{
				var cell = layoutContants.Add(resAbilityCell).GetComponent<DetailAbilityCell>();
				var abi = DATAPOOL.ROOT.Ability.findById(lAbi[i]);
				cell.SetData(abi, data.LearnAbilityLevel(i), isNew[i] );
				if(abi.is_passive == 1 || abi.is_special == 1)
				{
					cell.gameObject.SetActive(false);
				}
				abilitys.Add(cell);
			}
		}
	}
}
