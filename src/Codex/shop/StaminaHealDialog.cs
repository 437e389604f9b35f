using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex.shop
{
	/// <summary>
	/// Asks whether to spend coins on a stamina refill: shows the price and the coins held.
	/// Cancel (or the back key) closes the dialog itself; closing after OK is left to the caller.
	/// </summary>
	public class StaminaHealDialog : ScreenBase
	{
		[SerializeField]
		Text coinUseText;
		[SerializeField]
		Text haveCoinText;
		[SerializeField]
		Button okButton;
		[SerializeField]
		Button cancelButton;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			coinUseText.text = ShopExtensions.getShop_sell(ShopExtensions.SHOP_SELL_STAMINA).coin_use.ToString();
			haveCoinText.text = ShopExtensions.SumCoinNum;
			yield break;
		}

		/// <summary>The back key cancels.</summary>
		public override void onBackPressed()
		{
			cancelButton.onClick.Invoke();
		}

		/// <summary>Emits "OK" or "CANCEL" for the first press, then completes.</summary>
		public IObservable<string> OnClickResult()
		{
			return okButton.OnClickAsObservable().Select(_ => "OK")
				.Merge(cancelButton.OnClickAsObservable().Select(_ =>
				{
					SingletonBase<ScreenManager>.Instance.CloseDialog();
					return "CANCEL";
				}))
				.First();
		}
	}
}
