/*
 * Shows one orb with its thumbnail, name and a held-over-needed count, and opens a piece-info
 * dialog on click. The dialog is closed as soon as it emits a button result.
 */
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool;
using Datapool.Staticdata;
using CONSTPARAM;
using Codex;

namespace Codex
{
	public class EvoOrbCell : Object2D
	{
		[SerializeField] Image Thumbnail;
		[SerializeField] Text Name;
		[SerializeField] Text NeedNum;
		[SerializeField] Text HaveNum;
		[SerializeField] Button selfButton;

		public bool isFull;
		public Playerguardian_orb orb;

		protected override void Awake()
		{
			base.Awake();
			// One click subscription for the cell's life, however often SetData runs.
			selfButton.OnClickAsObservable().SelectMany( _ => ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.PIECE_INFO) )
				.ForEachAsync( db => { SingletonBase<ScreenManager>.Instance.CloseDialog(); } )
				.Subscribe()
				.AddTo( this );
		}

		/// <summary>
		/// Wraps SetData so callers can wait for the thumbnail load; nothing runs until subscribed.
		/// </summary>
		public IObservable<Unit> SetDataAsync( int id, int num, int havenum )
		{
			return Observable.FromCoroutine( () => SetData(id, num, havenum) );
		}
		private IEnumerator SetData( int id, int num, int havenum )
		{
			orb = DATAPOOL.ROOT.Playerguardian_orb.findById( id );
			// The batch load must finish before Sprite() and Material() are read below.
			yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite( orb.ID, GuardianThumnailType.Icon, this ).StartAsCoroutine();
			Thumbnail.sprite = orb.Sprite();
			Thumbnail.material = orb.Material();
			Name.text = orb.name;
			NeedNum.text = havenum.ToString() + "/";
			HaveNum.text = num.ToString();

			// num 5 against havenum 3 shows "3/" and "5", with the 5 in red.
			if( num > havenum )
			{
				HaveNum.color = Color.red;
			}

			yield break;
		}
	}
}
