using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    /// <summary>Button reported by a common dialog: left, centre, right, top-right close, back key.</summary>
    public enum DialogButton
    {
        BUTTON_L,
        BUTTON_C,
        BUTTON_R,
        BUTTON_RT,
        BUTTON_BACK,
    }

    /// <summary>Window sizes that DialogCommon applies.</summary>
    public enum DialogWindowSize
    {
        DIALOG_MIDDLE,
        DIALOG_SMALL,
        DIALOG_SMALL_NEW,
        DIALOG_H548,
        DIALOG_MAINTE,
    }

    public class WebViewSetting
    {
        public string url;
        public string title;

        public WebViewSetting(string url, string title)
        {
            this.url = url;
            this.title = title;
        }
    }

    /// <summary>
    /// Dialog showing the WebViewSetting's page under its title; close hides the web view and
    /// closes the dialog.
    /// </summary>
    public class WebViewDialog : ScreenBase
    {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private WebViewSizeSetting webView;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            var setting = Argument as WebViewSetting;
            if (setting == null)
            {
                CodexUtil.DError("WebViewSettingIsNull " + gameObject.name);
                yield break;
            }
            titleText.text = setting.title;
            // The page is opened through a redirect, since the view takes an HTML string.
            webView.showWebView(string.Format("<meta http-equiv=\"refresh\" content=\"0;url={0}\">", setting.url));
            closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                webView.HideWebView();
                SingletonBase<ScreenManager>.Instance.CloseDialog();
            }).AddTo(gameObject);
        }
    }
}

namespace CodexPart
{
}
