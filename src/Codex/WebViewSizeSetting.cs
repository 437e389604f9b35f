/*
 * Shows an HTML string in a UniWebView and keeps the native view inset to the area of this
 * object's RectTransform. showWebView and HideWebView track visibility in isHide.
 * OnApplicationPause reads isHide to hide the view on pause and show it again on resume. The inset
 * handler converts canvas units into native pixels.
 */
using UnityEngine;
using Unity.Linq;

namespace Codex
{
	public class WebViewSizeSetting : MonoBehaviour
	{
		protected const int topPadding = 50;
		protected const int Padding = 5;

		[SerializeField]
		private UniWebView View;
		[SerializeField]
		private GameObject viewObj;

		private bool isHide = true;

		public void showWebView(string webStr)
		{
			// The handler is taken off before it is added, so repeated shows keep one subscriber.
			View.InsetsForScreenOreitation -= InsetsForScreenOreitation;
			View.InsetsForScreenOreitation += InsetsForScreenOreitation;
			viewObj.SetActive(true);
			View.LoadHTMLString(webStr, null);
			View.Show();

			isHide = false;
		}

		public void HideWebView()
		{
			View.Hide();
			isHide = true;
		}

		/// <summary>
		/// Only a shown view is touched. isHide stays unchanged, so the view comes back after
		/// resume.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			CodexUtil.DLog(string.Format("IsHide {0}", isHide));
			if (isHide)
			{
				return;
			}

			if (pauseStatus)
			{
				CodexUtil.DLog(string.Format("Application Pose"));
				View.Hide();
			}
			else
			{
				CodexUtil.DLog(string.Format("Application Resume"));
				View.Show();
			}
		}


		public void SetHide()
		{
			HideWebView();
		}

		/// <summary>
		/// Distances are measured from the canvas edges in canvas units, then scaled by the ratio
		/// of native to reference resolution. Right equals left, so the horizontal insets are
		/// symmetric; for example, canvas width 750 and rect left -350 give 25, and a native width
		/// of 1500 makes that 50 px.
		/// </summary>
		protected UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
		{
			Rect canvasRect = SingletonBase<ScreenManager>.Instance.canvasObject.GetComponent<RectTransform>().rect;
			Vector2 webviewAnchor = gameObject.GetComponent<RectTransform>().anchoredPosition;
			Rect webviewRect = gameObject.GetComponent<RectTransform>().rect;

			float top = canvasRect.height / 2f + webviewRect.top - webviewAnchor.y;
			float bottom = canvasRect.height / 2f - webviewRect.bottom + webviewAnchor.y;
			float left = canvasRect.width / 2f + webviewRect.left;
			float right = left;

			var canvasReso = SingletonBase<ScreenManager>.Instance.canvasObject.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution;
			float screenRatioX, screenRatioY;
			var nativeReso = ScreenResolutionSetting.NativeResolution;
			screenRatioX = nativeReso.x / canvasReso.x;
			screenRatioY = ScreenResolutionSetting.NativeResolution.y / canvasReso.y;

			webView.SetBackgroundColor(Color.clear);

			CodexUtil.DLog(
				"canvasRect.w:" + canvasRect.width + " " +
				"canvasRect.h:" + canvasRect.height);

			CodexUtil.DLog(
				"webviewAnchor.x:" + webviewAnchor.x + " " +
				"webviewAnchor.y:" + webviewAnchor.y);

			CodexUtil.DLog(
				"webviewRect.top:" + webviewRect.top + " " +
				"webviewRect.left:" + webviewRect.left +
				"webviewRect.bottom:" + webviewRect.bottom + " " +
				"webviewRect.right:" + webviewRect.right);

			CodexUtil.DLog(
				"canvasReso.x:" + canvasReso.x + " " +
				"canvasReso.y:" + canvasReso.y);

			CodexUtil.DLog(
				"screenRatioX:" + screenRatioX + " " +
				"screenRatioY:" + screenRatioY);

			CodexUtil.DLog(
				"webviewtop:" + top + " " +
				"webviewleft:" + left + " " +
				"webviewbottom:" + bottom + " " +
				"webviewright:" + right);

			webView.SetBackgroundColor(Color.clear);

			return new UniWebViewEdgeInsets((int)(top * screenRatioY), (int)(left * screenRatioX), (int)(bottom * screenRatioY), (int)(right * screenRatioX));
		}
	}
}
