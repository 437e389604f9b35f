/*
 * Builds common dialogs through the ScreenManager singleton and exposes the user's choice as an
 * observable of DialogButton. DialogSetting carries the title, message, sizes and which buttons to
 * show, either from defaults or from a static-data Dialogcommon row. Each Create overload shows
 * "CommonDialog" and then switches, via SelectMany, to that dialog's CommonDialog click stream.
 * CreateSmall also closes the dialog on each click, and CreateWebView yields the WebViewDialog
 * component instead of a button.
 */
using UnityEngine;
using UniRx;
using System;
using System.Security.Policy;
using UniRx.Triggers;
using System.Linq;


namespace Codex
{
	/// <summary>
	/// Settings object handed to ShowDialog; its fields are public so callers can adjust them after
	/// construction, as CreateSmall does with dialog_size.
	/// </summary>
	[System.Serializable]
	public class DialogSetting
	{
		public string title; // タイトルの文言
		public string message; // 本文

        public int dialog_size;
        public int font_size;
        
        public string CenterButtonImage;
        
        public bool isButtonLeft = false; // 左ボタンを表示するか
        public bool isButtonCenter = false; // 中央ボタンを表示するか
        public bool isButtonRight = false; // 右ボタンを表示するか
        public bool isCloseButton = false; // 右上のクローズボタンを表示するか

        /// <summary>
        /// Defaults give a single centre button using image "button_18", dialog_size 2 and font
        /// size 30, with no side or close buttons.
        /// </summary>
        public DialogSetting(string title, string message) 
        { 
        	this.title = title;
            this.message = message;
            this.dialog_size = 2;
            this.font_size = 30;

            this.isButtonLeft = false;
            this.isButtonRight = false;
            this.CenterButtonImage = "button_18";
            this.isButtonCenter = true;
            this.isCloseButton = false;

        }

        // Staticdataから初期化
        public DialogSetting(Datapool.Staticdata.Dialogcommon dc, params object[] replaceWords) 
        { 
            this.title = dc.title;
            // Only the message gets replaceWords applied; the title is used as stored.
            this.message = dc.message.FormatMessage(replaceWords);
            this.dialog_size = dc.dialog_size;
            this.font_size = dc.font_size;

            // Static-data flags are integers and only 1 counts as true, so 0, 2 or -1 all hide the
            // button.
            this.isButtonLeft = (dc.is_button_left == 1) ? true : false;
            this.isButtonRight = (dc.is_button_right == 1) ? true : false;
            // The literal "NONE" hides the centre button; any other value shows it and is also
            // kept as its image name.
            this.isButtonCenter = (dc.button_center !=  "NONE") ? true : false;
            this.CenterButtonImage = dc.button_center;
            this.isCloseButton = (dc.is_close_button == 1) ? true : false;
        }
	}

    public class ObservableDialog
    {
        public static IObservable<DialogButton> Create(string titleSpriteName, string message)
        {
            // SelectMany waits for the shown dialog's GameObject and then passes on whatever its
            // CommonDialog click stream emits.
            return
                SingletonBase<ScreenManager>.Instance.ShowDialog(
                    "CommonDialog",
                    new DialogSetting(titleSpriteName,message),
                    false)
                .SelectMany(go => 
                    go.GetComponent<CommonDialog>().onClickButtonAsObservable()); 
        }


		public static IObservable<DialogButton> Create(Datapool.Staticdata.Dialogcommon dc, params object[] replaceWords)
		{
            Debug.LogWarning("ObservableDialog.Create() dc.ID = " + dc.ID);

			return
				SingletonBase<ScreenManager>.Instance.ShowDialog(
					"CommonDialog",
					new DialogSetting(dc, replaceWords),
					false)
					.DoOnCompleted(() => {
						// Because DoOnCompleted sits before SelectMany, the tutorial advances when
						// the ShowDialog stream completes, not when a button is clicked.
						SingletonBase<TutorialController>.Instance.NextShow(true);
					})
					.SelectMany(go => 
						go.GetComponent<CommonDialog>().onClickButtonAsObservable()); 
		}

		/// <summary>
		/// Create the specified key and replaceWords.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="replaceWords">Replace words.</param>
		public static IObservable<DialogButton> Create(CONSTPARAM.Dialogcommon.ENUM_ID key, params object[] replaceWords)
		{				
			// The enum value is cast to int to look up the Dialogcommon row by its ID, then the
			// row-based overload does the rest.
			var dc = DATAPOOL.ROOT.Dialogcommon.findById((int)key);

			return Create(dc, replaceWords);
		}


		/// <summary>
		/// Creates the small.
		/// </summary>
		/// <returns>The small.</returns>
		/// <param name="titleSpriteName">Title sprite name.</param>
		/// <param name="message">Message.</param>
		/// <param name="closePrevDialog">If set to <c>true</c> close prev dialog.</param>
		public static IObservable<DialogButton> CreateSmall(string titleSpriteName, string message, bool closePrevDialog = false)
		{
			var dialogSetting = new DialogSetting(titleSpriteName,message);
			// Only dialog_size differs from the default settings, 3 instead of 2.
			dialogSetting.dialog_size = 3;

			return
				SingletonBase<ScreenManager>.Instance.ShowDialog(
					"CommonDialog",
					dialogSetting,
					closePrevDialog)
				.SelectMany(go => 
					go.GetComponent<CommonDialog>().onClickButtonAsObservable())
				.Do(_=> {
					// Do runs before the subscriber sees the button, so the dialog is closed on
					// every click.
					SingletonBase<ScreenManager>.Instance.CloseDialog(false);
				}); 

		}

        public static IObservable<WebViewDialog> CreateWebView(string url, string title)
        {
            // The prefab must sit at Screen/Common/WebViewDialog under a Resources folder to be
            // found.
            var original = Resources.Load<GameObject>("Screen/Common/WebViewDialog");
            var setting = new WebViewSetting(url, title);
            return
                SingletonBase<ScreenManager>.Instance.ShowDialog(
                    original,
                    setting, false)
                .Select(g => g.GetComponent<WebViewDialog>());
        }
    }
}
