/*
 * Shop helpers for Shop_sell rows, coin display strings, and the flows that open the coin shop and
 * spend coins on stamina. Age is computed from the profile's "year-month" birth string against the
 * server time held in the datapool. That age sets the monthly charge cap, the cap text, and
 * whether a minor needs guardian permission. A guardian approval is stored as a local timestamp in
 * PlayerPrefsData and lasts less than one day. OpenCoinShopScreen uses it to route through the age
 * check dialog, the permission dialog or straight to the bonus shop, and subscriptions are tied to
 * the invoker GameObject so they end when it is destroyed.
 */
using UnityEngine;

using System;
using System.IO;

using System.Linq;
using Ionic.Zip;

using Datapool;
using Datapool.Staticdata;

using UniRx;

using DATAPOOL = Datapool.DATAPOOL;

using ScreenDefine = CONSTPARAM.Screen;
using ScreenTextDefine = CONSTPARAM.Screen_text;
using DatapoolDefine = CONSTPARAM.Datapool;
using DialogDefine = CONSTPARAM.Dialogcommon;
using CommonDefine = CONSTPARAM.Common;
using ApiDefine = CONSTPARAM.Api;

using StaticTutorial = Datapool.Staticdata.Tutorialsequence;

using APIRequestManagerExtend;

namespace Codex.shop
{
	public static class ShopExtensions
	{
		/// <summary>
		/// Shop_sell ID of the pack StaminaHealSeqence spends coins on; its coin_use is the cost
		/// checked against the player's coins.
		/// </summary>
		public const int SHOP_SELL_STAMINA = 11;
		public const int SHOP_SELL_BOX = 12;

		public const int ADD_BOX_NUM=5;
		public const int ADD_GEAR_NUM=5;
		
		public const int FUNCTION_ITEM_ADD_GUARDIAN_BOX=3;
		public const int FUNCTION_ITEM_ADD_GEAR_BOX=10;

		public static string Name(this Shop_sell self)
		{
			return self.coinName;
		}

		public static string Message(this Shop_sell self)
		{
			return self.message;
		}

		/// <summary>
		/// 今月の購入額
		/// </summary>
		public static string PurchasePrice
		{get{return "今月の購入額";}}

		/// <summary>
		/// 今月の上限額
		/// </summary>
		public static int CurrentMonthChargeUpperLimit
		{
			// Maps age to a yen cap: under 16 gives 5000, and 16 to 19 gives 30000. An unparsable
			// birth string (age -1) and ages 20 and over both return -1.
			get
			{
				var age = GetCurrentAge(DATAPOOL.ROOT.people_get.birthYearMonth);

				if(age == -1)
				{
					return -1;
				}
				else if(age < 16)
				{
					return 5000;
				}
				else if(age >= 16 && age <= 19)
				{
					return 30000;
				}
				else
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// 今月の課金額
		/// </summary>
		public static int CurrentMonthChageAmount
		{
			get
			{
				return DATAPOOL.ROOT.people_get.chargeMoneyThisMonth;
			}
		}

		/// <summary>
		/// 最大値表示
		/// </summary>
		public static string MaximumPrice
		{
			// Builds "￥spent/上限額￥cap" for the two capped age bands. For example, age 15 with 1234
			// spent this month gives "￥1,234/上限額￥5,000". Other ages and an unknown age give an
			// empty string.
			get
			{
				var age = GetCurrentAge(DATAPOOL.ROOT.people_get.birthYearMonth);
				var str = string.Empty;

				if(age == -1)
				{
					return string.Empty;
				}
				else if(age < 16)
				{
					str = string.Format("￥{0:#,0}/上限額￥{1:#,0}",
					                    CurrentMonthChageAmount,
					                    CurrentMonthChargeUpperLimit);
				}
				else if(age >= 16 && age <= 19)
				{
					str = string.Format("￥{0:#,0}/上限額￥{1:#,0}",
					                    DATAPOOL.ROOT.people_get.chargeMoneyThisMonth,
					                    CurrentMonthChargeUpperLimit);
				}
				else
				{
					return string.Empty;
				}

				return str;
			}
		}

		/// <summary>
		/// 購入コイン数
		/// </summary>
		public static string PurchaseCoinNum
		{
			get
			{
				// The {0:#,0} format adds group separators, so 12345 becomes "12,345".
				return string.Format("{0:#,0}",
				                     DATAPOOL.ROOT.userdata.coin_paid);
			}
		}

		/// <summary>
		/// 無料コイン数
		/// </summary>
		public static string FreeCoinNum
		{
			get
			{
				return string.Format("{0:#,0}",
				                     DATAPOOL.ROOT.userdata.coin_free);
			}
		}

		public static string SumCoinNum
		{
			get
			{
				return string.Format("{0:#,0}",
				                     UserData.Coin());
			}
		}

		/// <summary>
		/// Fixed label texts for the three age bands; the amounts repeat the caps in
		/// CurrentMonthChargeUpperLimit and must be changed together with them.
		/// </summary>
		public static string under16
		{
			get
			{
				return string.Format("月{0:#,0}円まで",
				                     5000);
			}
		}

		public static string under19
		{
			get
			{
				return string.Format("月{0:#,0}円まで",
				                     30000);
			}
		}

		public static string over20
		{
			get
			{
				return "制限なし";
			}
		}
		public static Datapool.Staticdata.Shop_sell getShop_sell(int id)
		{
			return DatapoolFinderEx.findById<Shop_sell, int>(DATAPOOL.ROOT.Shop_sell, id);
		}

		public static Datapool.Staticdata.Functionitem getFunctionItem(int id)
		{
			return DatapoolFinderEx.findById<Functionitem, int>(DATAPOOL.ROOT.Functionitem, id);
		}
		
		/// <summary>
		/// Returns the first row, in the table's enumeration order, whose first item has the given
		/// id and whose is_jp flag matches the running app (1 for the JP app, 0 otherwise). Returns
		/// null when no row matches. Rows with no item list or a null first item are skipped, and
		/// items after the first are never checked.
		/// </summary>
		public static Shop_sell getShop_sell_ByFunctionId(int functionId)
		{
			foreach( var e in DATAPOOL.ROOT.Shop_sell)
			{
				if(e.Value.item == null)
				{
					continue;
				}
				
				if( e.Value.item[0] == null)
				{
					continue;
				}
				
				if(e.Value.item[0].id == functionId)
				{
					if( ApplicationManager.IsJpApp )
					{
						if( e.Value.is_jp == 1 )
						{
							return e.Value;
						}
					}
					else
					{
						if( e.Value.is_jp == 0 )
						{
							return e.Value;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// 保護者許可ダイアログを開く
		/// </summary>
		/// <param name="invoker">Invoker.</param>
		public static void OpenParentsPermissionDialog(GameObject invoker)
		{
			// The right button opens the bonus shop and records the local time as the guardian
			// approval, which NeedGuardianPermission honours for under a day. The left button
			// closes this dialog and shows the minor error dialog; back shows that error dialog
			// after a five-frame delay. Neither of those paths records an approval.
			ObservableDialog.Create(DialogDefine.ENUM_ID.MINOR_CHECK)
				.Subscribe((DialogButton btn)=>
                           					{
                           						switch(btn)
                           						{
                           						case DialogButton.BUTTON_R:
                           							{
                           								ScreenManager.Instance.SetNextScreen(
                           									ScreenDefine.KEY_ID.BONUSSHOP).Subscribe().AddTo(invoker.gameObject);
                           									PlayerPrefsData.GuardianPermissionTimeStamp = TimeUtils.GetLocalDate().ToString();
                           							}
														  break;
														  case DialogButton.BUTTON_L:
														  	{
														  		ScreenManager.Instance.CloseDialog(false);
														  	// 保護者許可エラーポップアップ
															ObservableDialog.Create(DialogDefine.ENUM_ID.MINOR_ERROR)
																.FirstOrDefault()
																.StartAsCoroutine((x)=>
																{
																	ScreenManager.Instance.CloseDialog(false);
																});
														  	
														  	}
														  break;
													case DialogButton.BUTTON_BACK:
														{
															 ObservableDialog.Create(DialogDefine.ENUM_ID.MINOR_ERROR)
															.FirstOrDefault()
															.DelayFrame(5)
															.StartAsCoroutine((x)=>
															{
																ScreenManager.Instance.CloseDialog(false);
															});
														}
														break;
													}
													}).AddTo(invoker);
		}
		
		/// <summary>
		/// Returns false only when the stored approval parses as a date less than one full day old.
		/// An approval 23 hours ago gives diff.Days 0, so no dialog; one 25 hours ago gives 1, so
		/// permission is asked again. An empty stamp asks; an unparsable one is logged, cleared and
		/// also asks.
		/// </summary>
		public static bool NeedGuardianPermission()
		{
			if(string.IsNullOrEmpty(PlayerPrefsData.GuardianPermissionTimeStamp))
			{
				return true;
			}
			
			var need = true;

			try
			{
				var dateTime = DateTime.Parse(PlayerPrefsData.GuardianPermissionTimeStamp);
				var currentTime = TimeUtils.GetLocalDate();
				var diff = currentTime - dateTime;

				need = diff.Days < 1 ? false: true;
			}
			catch(Exception ex)
			{
				Debug.LogError(ex.Message);

				PlayerPrefsData.GuardianPermissionTimeStamp = string.Empty;
			}
			
			return need;
		}

		/// <summary>
		/// コイン課金画面を開く
		/// </summary>
		public static void OpenCoinShopScreen(GameObject invoker,int invokerScreenKey)
		{
			// Only the JP app gates the coin shop by age; other apps go straight to the bonus
			// shop.
			if(ApplicationManager.IsJpApp)
			{
				// Without a birth year-month no age can be computed, so the age check dialog comes
				// first. From the SHOP screen it opens on top; from elsewhere the open dialog is
				// closed before it is shown.
				if(DATAPOOL.ROOT.people_get == null || 
													DATAPOOL.ROOT.people_get.birthYearMonth == null)
				{
					if(invokerScreenKey == (int)ScreenDefine.KEY_ID.SHOP)
					{
						// AgeCheckDialogを開く
						AssetLoader.loadPrefab("AgeCheckDialog")
							.Subscribe(ageCheckDialog =>
						           {
								SingletonBase<ScreenManager>.Instance.ShowDialog(ageCheckDialog, null, false).Subscribe().AddTo(invoker);
						           })
								.AddTo(invoker);
					}
					else
					{
						AssetLoader.loadPrefab("AgeCheckDialog")
							.Subscribe(ageCheckDialog =>
						           {
										SingletonBase<ScreenManager>.Instance.CloseDialog(false);
										SingletonBase<ScreenManager>.Instance.ShowDialog(ageCheckDialog, null, false).Subscribe().AddTo(invoker);
						           })
								.AddTo(invoker);
					}
				}
				else
				{
					// Minors with no approval, or one a day old or more, get the permission
					// dialog, which itself moves to the bonus shop on approval.
					if(IsMinorAge(DATAPOOL.ROOT.people_get.birthYearMonth) && NeedGuardianPermission())
					{
						OpenParentsPermissionDialog(invoker.gameObject);                    		
					}
					else
					{
						SingletonBase<ScreenManager>.Instance.CurrentScreen.TouchEventKill(true); 

						ScreenManager.Instance.SetNextScreen(ScreenDefine.KEY_ID.BONUSSHOP)
							.Subscribe(_=>
							{
								SingletonBase<ScreenManager>.Instance.CurrentScreen.TouchEventKill(false); 
							}).AddTo(invoker);
					}
				}
			}
			else
			{
				SingletonBase<ScreenManager>.Instance.CurrentScreen.TouchEventKill(true); 

				SingletonBase<ScreenManager>.Instance.SetNextScreen(ScreenDefine.KEY_ID.BONUSSHOP).
					Subscribe(_=>
					          {
						SingletonBase<ScreenManager>.Instance.CurrentScreen.TouchEventKill(false); 
					          }).AddTo(invoker);
			}
		}

		/// <summary>
		/// コイン購入(&課金)処理
		/// </summary>
		public static void OpenShopScreen(GameObject invoker)
		{
			ScreenManager.Instance.SetNextScreen(ScreenDefine.KEY_ID.SHOP).Subscribe().AddTo(invoker);
		}

		/// <summary>
		/// 現在の年齢を取得
		/// </summary>
		/// <returns>The current age.</returns>
		/// <param name="birthYearMonth">Birth year month.</param>
		public static int GetCurrentAge(string birthYearMonth)
		{
			var age = 0;

			if (string.IsNullOrEmpty(birthYearMonth))
			{
				CodexUtil.ELog("GetCurrentAge " + birthYearMonth);

				return -1;
			}
			
			// Expects "year-month" with a numeric year and month, such as "2008-04". A null or
			// empty input, another part count or a non-numeric part is logged and returns -1.
			var splits = birthYearMonth.Split('-');
			
			if (splits.Length != 2)
			{
				CodexUtil.ELog("GetCurrentAge SplitError " + birthYearMonth);

				return -1;
			}
			
			var yearstr = splits[0];
			int year = 0;
			
			if (int.TryParse(yearstr, out year) == false)
			{
				CodexUtil.ELog("GetCurrentAge YearParseError " + birthYearMonth);

				return -1;
			}
			
			// The current time is the server time from userdata.ap.nowtime, not the device clock.
			var dt = TimeUtils.Unix2DateTime(DATAPOOL.ROOT.userdata.ap.nowtime);
			var diffYear = dt.Year - year;
			
			var monthstr = splits[1];
			int month = 0;
			
			if (int.TryParse(monthstr, out month) == false)
			{
				CodexUtil.ELog("GetCurrentAge MonthParseError " + birthYearMonth);

				return -1;
			}
			
			var diffMonth = dt.Month - month;
			
			// The year gap counts in full only once the current month is past the birth month.
			// With the current month 5 and a 16-year gap, birth month 4 gives age 16, while birth
			// month 5 or 6 gives 15. Math.Max keeps the result from going below 0.
			if (diffMonth >= 1)
			{
				age = diffYear;
			}
			else
			{
				age = Math.Max(0, diffYear - 1);
			}
			
			CodexUtil.DLog ("Age:" + age + " " + birthYearMonth);

			return age;
		}

		/// <summary>
		/// Determines is minor age the specified birthYearMonth.
		/// </summary>
		/// <returns><c>true</c> if is minor age the specified birthYearMonth; otherwise, <c>false</c>.</returns>
		/// <param name="birthYearMonth">Birth year month.</param>
		public static bool IsMinorAge(string birthYearMonth)
		{
			if (ApplicationManager.IsJpApp == false)
			{
				return false;
			}

			var age = GetCurrentAge(birthYearMonth);

			// An unknown age counts as not a minor; minors are ages 0 through 19.
			if (age == -1)
			{
				CodexUtil.ELog("IsMinorAgeError " + birthYearMonth + " age:-1");

				return false;
			}

			return age < 20 ? true : false;
		}

		/// <summary>
		/// スタミナ回復シーケンス
		/// </summary>
		/// <param name="havecoinupdate">コインを更新するイベントをここから入れる</param>
		/// <param name="invoker">画像を表示する親を入れて、破棄されたときにイベントも終わらせる</param>
		public static void StaminaHealSeqence(Action havecoinupdate, GameObject invoker, int invokerScreenKey)
		{
			// SP確認
			var coinData = getShop_sell(ShopExtensions.SHOP_SELL_STAMINA);
			
			// SPが満タンの場合
			if (SingletonBase<StaminaManager>.Instance.CurrentStamina.Value >= SingletonBase<StaminaManager>.Instance.MaxStamina.Value)
			{
				// At or above max stamina only the stamina-full notice is shown, and no coins are
				// offered.
				var sdDialog = DatapoolFinderEx.findById<Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, (int)DialogDefine.ENUM_ID.STAMINA_MAX);
				// ダイアログ表示					
				ObservableDialog.Create(sdDialog)
						.StartAsCoroutine(
							x => 
							{
							SingletonBase<ScreenManager>.Instance.CloseDialog (false);
							}
						);
			}
			// SP満タンは解除
			else if (SingletonBase<StaminaManager>.Instance.CurrentStamina.Value < SingletonBase<StaminaManager>.Instance.MaxStamina.Value)
			{
				Dialogcommon sdDialog = null;
				
				SingletonBase<ScreenManager>.Instance.ShowDialog("StaminaHealDialog", null, false)
					.SelectMany( go => go.GetComponent<StaminaHealDialog>().OnClickResult())
					.Where(result => result.Equals("OK"))
						.Subscribe(
							_=>
							{
							SingletonBase<ScreenManager>.Instance.CloseDialog(false);
							
							// Stamina is checked again after OK, since it may have refilled while
							// the dialog was open; if full, the stamina-full notice replaces the
							// purchase.
							if (SingletonBase<StaminaManager>.Instance.CurrentStamina.Value < SingletonBase<StaminaManager>.Instance.MaxStamina.Value)
							{
								// The player's coins must cover the pack's coin_use; otherwise the
								// no-coin dialog is shown and no request is sent.
								if (UserData.Coin() >= coinData.coin_use)
								{
									// On success the caller's coin refresh runs before the healed
									// notice. A failure is only logged and shows no dialog.
									ObservableJRpc.UseCoinRequest(coinData.ID).
										StartAsCoroutine(
											end=>
											{
											if(havecoinupdate != null)
											{
												havecoinupdate();
											}
											// スタミナ回復中のメッセージ
											sdDialog = DatapoolFinderEx.findById<Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, (int)DialogDefine.ENUM_ID.STAMINA_HEAL);
											ObservableDialog.Create(sdDialog)
													.StartAsCoroutine(
														x => 
														{
														SingletonBase<ScreenManager>.Instance.CloseDialog (false);
														}
													);
											}
											
											,
											(ex)=>
											{
											CodexUtil.ELog(string.Format("スタミナ回復通信エラー[ex] : {0}", ex));
											}
										);
								}
								else
								{
									sdDialog = DatapoolFinderEx.findById<Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, (int)DialogDefine.ENUM_ID.NO_COIN);
									ObservableDialog.Create(sdDialog,
									                        TextLocalize.CreateText(ScreenTextDefine.ENUM_ID.SHOP_A_04))
													.StartAsCoroutine(
														result => 
														{
														SingletonBase<ScreenManager>.Instance.CloseDialog (true);
														}
													);
								}
							}
							else 
							{
								sdDialog = DatapoolFinderEx.findById<Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, (int)DialogDefine.ENUM_ID.STAMINA_MAX);
								ObservableDialog.Create(sdDialog)
													.StartAsCoroutine(
														x => 
														{
														SingletonBase<ScreenManager>.Instance.CloseDialog (false);
														}
													);
							}
							}
						).AddTo(invoker);
			}
		}		

		/// <summary>
		/// A tm_id of 0 means the row is always on sale. Otherwise the Timemanagement row with that
		/// ID is checked, and any CheckEvent result other than -1 counts as in period.
		/// </summary>
		public static bool IsInSalePeriod(Shop_sell sell)
		{
			var tmid = sell.tm_id;
			if(tmid == 0)
			{
				return true;
			}
			
			return (TimeUtils.CheckEvent (DatapoolFinderEx.findById<Timemanagement,int>(DATAPOOL.ROOT.Timemanagement,tmid)) != -1);
		}
	}
}
