/*
 * Sets up a general dialog screen from a DialogSetting passed as the screen argument, then reports
 * the first button the user presses. BeforeInitializeScreen fills in the title sprite, message,
 * button visibility and window size. onClickButtonAsObservable merges clicks from four buttons
 * with back-key presses, which onBackPressed relays through a private subject. The merged stream
 * yields a single DialogButton. OnDestroy completes that subject.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;


namespace Codex
{
    public class CommonDialog : ScreenBase 
    {
    
        [SerializeField]
        protected Image titleImage;
        [SerializeField]
        protected Text messageText;
        [SerializeField]
        protected Button leftButton;
        [SerializeField]
        protected Button centerButton;
        [SerializeField]
        protected Button rightButton;
        [SerializeField]
        protected Button closeButton;

        /// <summary>
        /// A plain Subject keeps no history, so a back press with no subscriber at that moment is
        /// lost.
        /// </summary>
        private Subject<DialogButton> backPress = new Subject<DialogButton>();

        [SerializeField]
        protected DialogSetting dialogsetting;

        [SerializeField]
        private string dialogname;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // A missing argument, or one of another type, gives null here; the dialog is then
            // logged and left unconfigured.
            dialogsetting = Argument as DialogSetting;

            if (dialogsetting == null)
            {
                CodexUtil.DError("DialogSettingIsNull " + gameObject.name);
                yield break;
            }

         

            CodexUtil.DLog("dialogsetting = " + CodexUtil.DebugToJson(dialogsetting));

            this.dialogname = dialogsetting.title;

            // With no title name the image is switched off rather than left showing its existing
            // sprite.
            if (dialogsetting.title != null)
            {
                titleImage.sprite = SpriteLoader.loadSprite(dialogsetting.title);
                titleImage.SetNativeSize();
            }
            else
            {
                titleImage.enabled = false;
            }
            messageText.fontSize = dialogsetting.font_size;
            messageText.text = dialogsetting.message;
            leftButton.gameObject.SetActive(dialogsetting.isButtonLeft);
            centerButton.gameObject.SetActive(dialogsetting.isButtonCenter);
            // Only the center button takes a sprite from the settings; the left and right buttons
            // keep their own images.
            if (dialogsetting.isButtonCenter)
            {
                centerButton.image.sprite = SpriteLoader.loadSprite(dialogsetting.CenterButtonImage);
                centerButton.image.SetNativeSize();
            }

            rightButton.gameObject.SetActive(dialogsetting.isButtonRight);
            closeButton.gameObject.SetActive(dialogsetting.isCloseButton);
            SetDialogSize(dialogsetting.dialog_size);


            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        void SetDialogSize(int size)
        {
            DialogCommon dc = GetComponent<DialogCommon>();
            // Only sizes 2 and 3 change windowSize. Any other value, such as 1, keeps the
            // component's current size, but SetDialogWindowSize still runs.
            switch (size)
            {
                case 2:
                    dc.windowSize = DialogWindowSize.DIALOG_MIDDLE;
                    break;
                case 3:
                    dc.windowSize = DialogWindowSize.DIALOG_SMALL;
                    break;
                default:
                    break;
            }
            dc.SetDialogWindowSize();
        }


        public IObservable<DialogButton> onClickButtonAsObservable()
        {
            var obsArray = new[]{
				//左ボタン
                leftButton.OnClickAsObservable().Select(_ => DialogButton.BUTTON_L),
				//センターボタン
                centerButton.OnClickAsObservable().Select(_ => DialogButton.BUTTON_C),
				//右ボタン
                rightButton.OnClickAsObservable().Select(_ => DialogButton.BUTTON_R),
				//閉じるボタン
                closeButton.OnClickAsObservable().Select(_ => {
                    //閉じる許可
                    SingletonBase<ScreenManager>.Instance.CloseDialog();
                    // The close button closes the dialog before it emits; the other buttons only
                    // emit their value.
                    return DialogButton.BUTTON_RT;
                }),
				//アンドロイドのBackKey
				BackPressAsObservable(),
			};

            // FirstOrDefault passes on only the first press from any of the five sources, logged
            // here, and then ends the subscription, so later clicks are not seen by this caller.
            return obsArray.Merge().Do(btn => CodexUtil.DLog("button = " + btn)).FirstOrDefault();
        }

        private IObservable<DialogButton> BackPressAsObservable()
        {
            return backPress.AsObservable();
        }

        public override void onBackPressed()
        {
            base.onBackPressed();
            if (backPress != null)
            {
                // Runs after the base handling and feeds BUTTON_BACK into any pending merged
                // stream.
                backPress.OnNext(DialogButton.BUTTON_BACK);
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (backPress != null)
            {
                // Completing the subject ends the back-key source so its subscribers are not left
                // open after the dialog is gone.
                backPress.OnCompleted();
            }
        }

    }
}
