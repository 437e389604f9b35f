/*
 * Builds and runs the dialog shown when a request fails. ConnectionErrorDialogParams turns an
 * error code into a title, a message, button names and a back-key action by looking it up in the
 * Result_code master data. It loads that data synchronously on first use and falls back to generic
 * codes when the lookup fails. ConnectionErrorDialog reads those params as its screen argument,
 * shows the title, the message and only the listed buttons, and places one or two of them.
 * SetDialogObservable registers the cancel and retry actions and merges the button clicks into one
 * stream. onBackPressed routes the back key to the handler that matches the button name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
public class ConnectionErrorDialogParams
{
    public string title = "";
    public string message = "";
    /// <summary>
    /// Button names, matched in order against the dialog's BUTTON_NAME constants.
    /// </summary>
    public string[] param = null;
    public Exception exception = null;
    /// <summary>
    /// Name of the button whose handler the back key triggers.
    /// </summary>
    public string backkey;

    public ConnectionErrorDialogParams(string error_code)
    {
        // The master data is fetched synchronously once and cached in DATAPOOL.ROOT, so later
        // dialogs reuse it.
        if (DATAPOOL.ROOT.Result_code == null)
        {
            DATAPOOL.ROOT.Result_code = Codex.jsonrpc_client.requestJsonSync<Datapool.Staticdata.Result_code>("Result_code");
        }

        Datapool.Staticdata.Result_code info = DATAPOOL.ROOT.Result_code.findById(error_code);

        if (info != null)
        {
            title = info.name;
            message = info.message;
            param = info.param;
        }
        else
        {
            // 通信以外のエラーの場合
            string default_error_code = "rc_error";
            // An unknown code that is non-empty and lacks the rc_ prefix, such as "timeout", falls
            // back to rc_connection_error. An empty code, or an unknown rc_ code such as "rc_foo",
            // falls back to rc_error.
            if (!string.IsNullOrEmpty(error_code) && !error_code.StartsWith("rc_"))
            {
                default_error_code = "rc_connection_error";
            }
            info = DATAPOOL.ROOT.Result_code.findById(default_error_code);

            if (info != null)
            {
                title = info.name;
                message = info.message;
                param = info.param;

                // After either fallback the exception message becomes rc_error, even when
                // rc_connection_error supplied the text.
                error_code = "rc_error";
            }
            else
            {
                // With no master entry at all, the raw code becomes the message and a single close
                // button is offered.
                title = "dialog_title112";
                message = error_code;
                param = new string[] { "close" };
            }
        }

        // info is non-null whenever either lookup succeeded, so only the last fallback forces
        // close as the back key.
        this.backkey = info != null ? info.back_key : "close";
        // The dialog later compares this message with rc_maintenance to pick the maintenance
        // layout.
        this.exception = new Exception(error_code);
    }
}

public class ConnectionErrorDialog : Codex.ScreenBase
{
    // ▽DialogButton
    private const string BUTTON_NAME_CLOSE = "close";
    private const string BUTTON_NAME_TITLE = "title";
    private const string BUTTON_NAME_STORE = "store";
    private const string BUTTON_NAME_RETRY = "retry";
    private const string BUTTON_NAME_HOME = "home";
    private const string BUTTON_NAME_OK = "ok";
    // △DialogButton
    [SerializeField]
    private Image titleImage;

    [SerializeField]
    private Text messageText;

    [SerializeField]
    private Button retryButton;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button titleButton;
    [SerializeField]
    private Button storeButton;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private Button homeButton;
    [SerializeField]
    private GameObject goLeftButtonBase;
    [SerializeField]
    private GameObject goRightButtonBase;
    [SerializeField]
    private GameObject goCenterButtonBase;

    private ConnectionErrorDialogParams param;
    /// <summary>
    /// Both actions stay null until SetDialogObservable sets them; the handlers skip a null action.
    /// </summary>
    private System.Action retryTask;
    private System.Action cancelTask;

    /// <summary>
    /// Holds the visible buttons other than close, in param order; it is used only for placing
    /// them.
    /// </summary>
    private List<Button> buttonList = new List<Button>();

    protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
    {
        param = Argument as ConnectionErrorDialogParams;

        if (param == null)
        {
            yield break;
        }

        //タイトルをセットする
        if (SpriteLoader.loadSprite(param.title) != null)
        {
            titleImage.sprite = SpriteLoader.loadSprite(param.title);
            titleImage.SetNativeSize();
        }
        else
        {
            // Fallback: search every sprite under SpriteSheet/DialogTitle for one whose name
            // equals the title and draw it with the sheet's material. If no sprite matches, the
            // sprite is null.
            Material titleMat = Resources.Load("SpriteSheet/DialogTitle/DialogTitle") as Material;
            Sprite[] allSprite = Resources.LoadAll<Sprite>("SpriteSheet/DialogTitle");
            if (allSprite != null && titleMat != null)
            {
                titleImage.material = titleMat;
                titleImage.sprite = allSprite.Where(sprite => sprite.name == param.title).FirstOrDefault();
                titleImage.SetNativeSize();
            }
        }

        SingletonBase<TutorialController>.Instance.ForceDisable();

        // The maintenance text is a tab-separated saved message with the Japanese part first. For
        // "A\tB", the JP app shows A and other builds show B. The window also switches to the
        // maintenance size.
        if (param.exception.Message == "rc_maintenance")
        {
            string[] _message = TemporarilySaved.maintenanceMessage.Split('\t');
            messageText.text = ApplicationManager.IsJpApp ? _message[0] : _message[1];
            messageText.alignment = TextAnchor.MiddleLeft;

            var DCO = gameObject.GetComponent<DialogCommon>();
            DCO.windowSize = DialogWindowSize.DIALOG_MAINTE;
            DCO.SetDialogWindowSize();

            // The last failed session's result code is appended once, then cleared so it is not
            // appended again.
            if (TemporarilySaved.lastErrorSession != null)
            {
                messageText.text += TemporarilySaved.lastErrorSession.resultcode;
                TemporarilySaved.lastErrorSession = null;
            }
        }
        else
        {
            messageText.text = param.message;
        }
        // Re-enables input on the screen manager's canvas so the dialog's buttons respond.
        SingletonBase<ScreenManager>.Instance.CachedCanvasGroup.interactable = true;

        // Every button starts hidden; only names listed in param.param are switched back on.
        retryButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
        titleButton.gameObject.SetActive(false);
        homeButton.gameObject.SetActive(false);
        storeButton.gameObject.SetActive(false);
        okButton.gameObject.SetActive(false);

        if (buttonList != null)
        {
            buttonList.Clear();
            buttonList = new List<Button>();
        }

        // Null entries and unknown names are skipped; a repeated name adds the same button to
        // buttonList twice.
        for (int i = 0; i < param.param.Length; i++)
        {
            string str = param.param[i];
            if (str == null)
            {
                continue;
            }
            switch (str)
            {
                // Close is shown but not added to buttonList, so it keeps its own position and is
                // not counted in the layout below.
                case BUTTON_NAME_CLOSE:
                    closeButton.gameObject.SetActive(true);
                    break;

                case BUTTON_NAME_TITLE:
                    titleButton.gameObject.SetActive(true);
                    buttonList.Add(titleButton);
                    break;

                case BUTTON_NAME_STORE:
                    storeButton.gameObject.SetActive(true);
                    buttonList.Add(storeButton);
                    break;

                case BUTTON_NAME_RETRY:
                    retryButton.gameObject.SetActive(true);
                    buttonList.Add(retryButton);
                    break;

                case BUTTON_NAME_OK:
                    okButton.gameObject.SetActive(true);
                    buttonList.Add(okButton);
                    break;

                case BUTTON_NAME_HOME:
                    homeButton.gameObject.SetActive(true);
                    buttonList.Add(homeButton);
                    break;
            }
        }
        // One listed button moves to the center anchor. Two go to left and right in param order,
        // so ["retry","title"] puts retry left and title right. Three or more keep their prefab
        // positions.
        if (buttonList.Count == 1)
        {
            var rp_base = goCenterButtonBase.transform.localPosition;
            buttonList[0].transform.localPosition = new Vector3(rp_base.x, rp_base.y, rp_base.z);

        }
        else if (buttonList.Count == 2)
        {
            var lp_base = goLeftButtonBase.transform.localPosition;
            buttonList[0].transform.localPosition = new Vector3(lp_base.x, lp_base.y, lp_base.z);

            var rp_base = goRightButtonBase.transform.localPosition;
            buttonList[1].transform.localPosition = new Vector3(rp_base.x, rp_base.y, rp_base.z);
        }

    }

    public override IEnumerator InitialRequestData()
    {
        yield break;
    }

    public override void onBackPressed()
    {
        base.onBackPressed();

        // Only close, ok, retry, store and title are handled; home or any other name makes the
        // back key do nothing here.
        if (param.backkey.Equals(BUTTON_NAME_CLOSE))
        {
            CloseButton();
        }
        else if (param.backkey.Equals(BUTTON_NAME_OK))
        {
            OkButton();
        }
        else if (param.backkey.Equals(BUTTON_NAME_RETRY))
        {
            RetryButton();
        }
        else if (param.backkey.Equals(BUTTON_NAME_STORE))
        {
            StoreButton();
        }
        else if (param.backkey.Equals(BUTTON_NAME_TITLE))
        {
            TitleButton();
        }
    }

    /// <summary>
    /// Runs the retry action without closing the dialog; the click path in SetDialogObservable
    /// closes it separately.
    /// </summary>
    void RetryButton()
    {
        if (retryTask != null)
        {
            retryTask();
        }
    }

    void CloseButton()
    {
        //閉じる許可
        SingletonBase<ScreenManager>.Instance.CloseDialog();
        if (cancelTask != null)
        {
            cancelTask();
        }
    }

    /// <summary>
    /// Android opens GOOGLE_PLAY_URL and every other platform opens APP_STORE_URL.
    /// </summary>
    void StoreButton()
    {
        //閉じる許可
        SingletonBase<ScreenManager>.Instance.CloseDialog(true);

        var url = (Application.platform == RuntimePlatform.Android) ? Codex.DatapoolApi.GOOGLE_PLAY_URL : Codex.DatapoolApi.APP_STORE_URL;
        Application.OpenURL(url);
    }

    void TitleButton()
    {
        PhotonManager.Instance.PhotonDisconnect();
        //閉じる許可
        SingletonBase<ScreenManager>.Instance.CloseDialog(noKeepSet:true);

        SingletonBase<ScreenManager>.Instance.SetTipsView(false);
        SingletonBase<TutorialController>.Instance.BackGroundActive(false);
        SingletonBase<ScreenManager>.Instance.DestroyScreenEffect();

        SingletonBase<ScreenManager>.Instance.SetNextScreen(Screen.SCREEN_WEB_LOGIN).StartAsCoroutine();
    }

    /// <summary>
    /// Differs from TitleButton only in showing the tips view and going to the home screen instead
    /// of web login.
    /// </summary>
    void HomeButton()
    {
        PhotonManager.Instance.PhotonDisconnect();
        //閉じる許可
        SingletonBase<ScreenManager>.Instance.CloseDialog(noKeepSet:true);

        SingletonBase<ScreenManager>.Instance.SetTipsView(true);
        SingletonBase<TutorialController>.Instance.BackGroundActive(false);
        SingletonBase<ScreenManager>.Instance.DestroyScreenEffect();

        SingletonBase<ScreenManager>.Instance.SetNextScreen(Screen.SCREEN_HOME).StartAsCoroutine();
    }

    /// <summary>
    /// Same as CloseButton except it passes true to CloseDialog. It is reached only from the back
    /// key; a click on the ok button calls CloseButton.
    /// </summary>
    void OkButton()
    {
        //閉じる許可
        SingletonBase<ScreenManager>.Instance.CloseDialog(true);
        if (cancelTask != null)
        {
            cancelTask();
        }
    }

    /// <summary>
    /// Stores the actions used by the back-key path. Every click handler returns an empty stream,
    /// so the returned observable never delivers a DATAPOOL value. Its only non-completion signal
    /// is the RetryException raised when no retry action was given.
    /// </summary>
    public IObservable<DATAPOOL> SetDialogObservable(System.Action cancelAction, System.Action retryaction = null)
    {
        retryTask = retryaction;
        cancelTask = cancelAction;

        var obsArray = new[]{
            retryButton.OnClickAsObservableOnce().SelectMany (_ => {
                // Retry closes the dialog first, then either runs the supplied action or fails the
                // stream with RetryException.
                SingletonBase<ScreenManager>.Instance.CloseDialog();

                if (retryaction!=null) {
                    retryaction();	//リトライを実行
                    return Observable.Empty<DATAPOOL>();	//空のストリームに変更する
                } else {
                    return Observable.Throw<DATAPOOL>(new RetryException());	//リトライ
                }
            }),
            closeButton.OnClickAsObservableOnce().SelectMany (_ => {
                CloseButton();

                return Observable.Empty<DATAPOOL>();	//空のストリームに変更する
            }),
            titleButton.OnClickAsObservableOnce().SelectMany (_ => {
                TitleButton();
                return Observable.Empty<DATAPOOL>();    //空のストリームに変更する
            }),
            storeButton.OnClickAsObservableOnce().SelectMany (_=> {
                StoreButton();
                return Observable.Empty<DATAPOOL>();	//空のストリームに変更する
            }),
             okButton.OnClickAsObservableOnce().SelectMany (_ =>{
                CloseButton();
                return Observable.Empty<DATAPOOL>();
            }),
            homeButton.OnClickAsObservableOnce().SelectMany (_ =>{
                HomeButton();
                return Observable.Empty<DATAPOOL>();
            }),

        };
        //すべてのストリームを統合する

        return obsArray.Merge().FirstOrDefault();
    }
}
}
