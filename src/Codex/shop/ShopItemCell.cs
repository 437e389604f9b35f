/*
 * One row of the shop list. Create fills the name, detail, price and icon from a Shop_sell row and
 * keeps that row for later clicks, so it must run before the button is used. The button feeds two
 * paths: OnClickAsObservable hands the row to the caller, while Start's subscription buys the
 * row's product_id. During a purchase it shows the connecting indicator and waits for that
 * purchase's result. An OK for a row holding a non-stamina item opens the pack result dialog.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using Datapool;
using Datapool.Staticdata;

using UniRx;
using UniRx.Triggers;

using DATAPOOL = Datapool.DATAPOOL;

using SPDefine = CONSTPARAM.SPSheetInfo;

using CommonDefine = CONSTPARAM.Common;
using ScreenTextDefine = CONSTPARAM.Screen_text;
using DialogDefine = CONSTPARAM.Dialogcommon;

using StaticTutorial = Datapool.Staticdata.Tutorialsequence;
		
namespace Codex.shop
{
	public class ShopItemCell : Object2D
	{
		[SerializeField]
		private Text NameText;
		
		[SerializeField]
		private Text DetailText;
		
		[SerializeField]
		private Text PriceText;
		
		[SerializeField]
		private Image Icon;

		[SerializeField]
		private Button PurchaseButton;

		private Shop_sell selfData;

		public IObservable<Shop_sell> OnClickAsObservable()
		{
			return PurchaseButton.OnClickAsObservable().Select(_ => selfData);
		}

		public IObservable<Unit> CreateAsObservable(Shop_sell sdShopData,string price ,GameObject  badge=null)
		{
			// Wrapping the coroutine lets callers wait until the icon's sprite sheet has loaded;
			// nothing runs until it is subscribed.
			return Observable.FromCoroutine (() => Create (sdShopData,price ,badge)).AsObservable ();
		}
		
		private IEnumerator Create(Shop_sell sdShopData,string price ,GameObject  badge=null)
		{
			// The icon stays hidden until its sprite has been set after the sheet load.
			Icon.enabled=false;
			
			selfData = sdShopData;
			
			NameText.text = selfData.Name();
			DetailText.text = selfData.Message ();
			PriceText.text = price;

			if(!ApplicationManager.IsJpApp)
			{
				// Outside the JP app, dots get spaces around them, so "1.99" becomes "1 . 99".
				PriceText.text = PriceText.text.Replace(".", " . ");
			}
			
			yield return SpriteLoader.LoadSpriteSheet("NormalItem",this).StartAsCoroutine();
			Icon.sprite = SpriteLoader.loadSprite(selfData.icon);
			Icon.enabled=true;
			
			if(selfData.is_badge==1)
			{
				this.gameObject.SetBagde(badge,new Vector2(-420,10));
			}
		}
		
		public void SetPurchaseDisable()
		{
			PurchaseButton.enabled = false;
		}
		
		void Start()
		{
			PurchaseButton.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(x=>
				{
					//課金演出      
					SingletonBase<ScreenManager>.Instance.ShowConnecting();
					
					// Each accepted tap takes only the next result, that of its own purchase
					// (PurchaseManager answers purchases in order).
					SingletonBase<PurchaseManager>.Instance.OnCompletePurchaseObservable().First().Subscribe(
						(result) =>
						{

							switch(result)
							{
								case PurchaseManager.PurchaseResult.OK:
								if(selfData==null)
								{
									Debug.LogError("selfDataIsNull");
									break;
								}

								var getItem = DatapoolFinderEx.findById<Shop_sell,int>(DATAPOOL.ROOT.Shop_sell,selfData.ID); //購入したパックのデータを取得
								
								if(getItem == null) 
								{
									Debug.LogError("Purchased Item not Found. ShopSell ID:"+selfData.ID);
									break;
								}
								
								// パスなどが買えた時はアイテムは０、スタミナやガチャ石はあるのでスタミナ以外で振り分け
								bool isPass = false;
								
								if( getItem.item != null)
								{
									foreach(var contents in getItem.item ) 
									{
										// The row counts as a pass when any item is not
										// STAMINA_MAX and has a nonzero id. Rows whose items are
										// only stamina, or all have id 0, show no dialog.
										if(contents.type != (int)Shop_sell_item_type.STAMINA_MAX && contents.id != 0)
										{
											isPass = true;
										}
									}
								}
								
								// パスなどの購入決定画面
								if(isPass == true)
								{
										SingletonBase<ScreenManager>.Instance.ShowDialog("PackPurchaseResultDialog",getItem,false).Subscribe().AddTo(this.gameObject);				
								}
								break;

							default:
								break;
							}
						}
					).AddTo(this.gameObject);
						
					// Store details for the row's product_id, or null when PurchaseManager lists
					// no such product; the purchase starts either way.
					var details = SingletonBase<PurchaseManager>.Instance.ProductDetailList.Where(p =>  p.ProductId == selfData.product_id).Select(p => p.StoreDetail).FirstOrDefault();
					Observable.FromCoroutine(() => SingletonBase<PurchaseManager>.Instance.StartPurchaseItem( this.selfData.product_id, details , true)).StartAsCoroutine();
						
				})
				.AddTo(gameObject);
		}
	}
}
