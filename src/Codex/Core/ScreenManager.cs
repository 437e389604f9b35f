/*
 * Builds or adopts a canvas with screen, dialog, effect, tips and connecting layers, and opens
 * prefabs into them. OpenScreen looks the key up in Screensetting and either hides the current
 * screen (push) or destroys every screen and dialog (replace). Open then instantiates the prefab,
 * records it on screenStack or dialogStack, and starts RunLifecycle. RunLifecycle waits for the
 * high-use sprite sheets, which load once for all, sets Argument, setting and isDialog, runs the
 * screen's Lifecycle, and only then emits the object. PopScreen, CloseDialog and the back key work
 * from the stack tops, first dropping entries already destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;

namespace Codex
{
    /// <summary>
    /// Opens screens and dialogs under its canvas and runs their lifecycle. Screens opened with
    /// PushScreen stack over the previous one; dialogs stack over everything.
    /// </summary>
    public class ScreenManager : SingletonBase<ScreenManager>, ISpriteUser
    {
        /// <summary>
        /// Parent of every layer. When left unset, Awake builds one with a 1136x640 reference
        /// resolution.
        /// </summary>
        public GameObject canvasObject;

        /// <summary>Sheets that only this manager may load; every screen can use them.</summary>
        [SerializeField]
        private string[] highUseSpriteSheets = { "Common", "DialogTitle" };

        /// <summary>
        /// Each layer is found by name under the canvas or created there. Tips and connecting start
        /// hidden.
        /// </summary>
        private GameObject screenLayer, dialogLayer, effectLayer, tipsView, connectingView;
        private CanvasGroup cachedCanvasGroup;
        /// <summary>
        /// The last entry is CurrentScreen. Entries can be destroyed objects, which Unity compares
        /// equal to null, so each user prunes with RemoveAll before reading the top.
        /// </summary>
        private List<ScreenBase> screenStack = new List<ScreenBase>();
        /// <summary>
        /// Holds GameObjects, so dialogs without a ScreenBase are tracked and closed too.
        /// </summary>
        private List<GameObject> dialogStack = new List<GameObject>();
        /// <summary>
        /// Null until the first lifecycle run creates it. Every later run waits on this same
        /// subject.
        /// </summary>
        private AsyncSubject<Unit> highUseLoad;
        private Subject<ISpriteUser> onDestroySpriteUser = new Subject<ISpriteUser>();

        public ScreenBase CurrentScreen
        {
            // Null on an empty stack. Not pruned here, so it can also be a destroyed screen.
            get { return screenStack.LastOrDefault(); }
        }

        public CanvasGroup CachedCanvasGroup
        {
            get { return cachedCanvasGroup; }
        }

        /// <summary>Parent of the screen effects that DestroyScreenEffect removes.</summary>
        public GameObject ScreenEffectLayer
        {
            get { return effectLayer; }
        }

        public bool IsTipsView
        {
            // Reflects only the layer's own active flag.
            get { return tipsView.activeSelf; }
        }

        public bool IsConnecting
        {
            get { return connectingView.activeSelf; }
        }

        private void Awake()
        {
            if (canvasObject == null)
            {
                canvasObject = new GameObject("Canvas");
                canvasObject.transform.SetParent(transform, false);
                canvasObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1136, 640);
                canvasObject.AddComponent<Canvas>();
                canvasObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1136, 640);
            }
            // An existing CanvasGroup is reused. ShowConnecting and HideConnecting toggle its
            // interactable flag.
            cachedCanvasGroup = canvasObject.GetComponent<CanvasGroup>();
            if (cachedCanvasGroup == null)
            {
                cachedCanvasGroup = canvasObject.AddComponent<CanvasGroup>();
            }
            // A newly created layer becomes the last sibling. Among layers created here, each
            // later one draws over the earlier ones, so dialogs cover screens and effects cover
            // dialogs.
            screenLayer = Layer("Screen", true);
            dialogLayer = Layer("Dialog", true);
            effectLayer = Layer("Effect", true);
            tipsView = Layer("Tips", false);
            connectingView = Layer("Connecting", false);
        }

        private GameObject Layer(string name, bool active)
        {
            var layer = canvasObject.Child(name);
            if (layer == null)
            {
                layer = new GameObject(name);
                layer.transform.SetParent(canvasObject.transform, false);
            }
            // Applied to found layers too, so tips and connecting are always hidden after Awake.
            layer.SetActive(active);
            return layer;
        }

        private void OnDestroy()
        {
            // Listeners hear of the destruction once, then the stream completes.
            onDestroySpriteUser.OnNext(this);
            onDestroySpriteUser.OnCompleted();
        }

        public IObservable<ISpriteUser> OnDestroyAsSpriteUserObservable()
        {
            return onDestroySpriteUser.AsObservable();
        }

        public bool IsHighUseSpriteSheet(string tpsheet)
        {
            // Case-insensitive, so "common" matches "Common".
            return highUseSpriteSheets.Any(s => string.Equals(s, tpsheet, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Loads the high-use sheets once; later calls wait for that same load.</summary>
        private IEnumerator LoadHighUseSpriteSheets()
        {
            if (highUseLoad == null)
            {
                highUseLoad = new AsyncSubject<Unit>();
                // The AsyncSubject keeps the load's last value and completion and replays them to
                // late subscribers. A later caller's StartAsCoroutine ends at once after the first
                // load finished, and no second load starts.
                SpriteLoader.LoadSpriteSheets(highUseSpriteSheets, this).Subscribe(highUseLoad);
            }
            yield return highUseLoad.StartAsCoroutine();
        }

        public IObservable<GameObject> ShowDialog(string prefabName, object arg, bool closePrevDialog = false)
        {
            // The name is passed on so that Open can log it when Resources finds no prefab.
            return ShowDialog(Resources.Load<GameObject>(prefabName), arg, closePrevDialog, prefabName);
        }

        /// <summary>Emits the dialog once its lifecycle has run, then completes.</summary>
        public IObservable<GameObject> ShowDialog(GameObject prefab, object arg, bool closePrevDialog = false)
        {
            return ShowDialog(prefab, arg, closePrevDialog, null);
        }

        private IObservable<GameObject> ShowDialog(GameObject prefab, object arg, bool closePrevDialog, string name)
        {
            if (closePrevDialog)
            {
                // Closes just the top dialog before the new one opens, since noKeepSet is false.
                CloseDialog();
            }
            // Dialogs get no Screensetting row.
            return Open(prefab, arg, null, true, name);
        }

        /// <summary>
        /// isImmediate destroys at once instead of at the end of the frame; noKeepSet closes every
        /// open dialog instead of the top one.
        /// </summary>
        public void CloseDialog(bool isImmediate = false, bool noKeepSet = false)
        {
            do
            {
                // Destroyed entries are dropped without counting as a close. Example: [A,
                // destroyed B, C] loses only C, or C then A when noKeepSet is set.
                dialogStack.RemoveAll(d => d == null);
                if (dialogStack.Count == 0)
                {
                    return;
                }
                var top = dialogStack[dialogStack.Count - 1];
                // Removed from the stack at once, even when Destroy waits for the frame's end, so
                // the next close reaches the next dialog.
                dialogStack.RemoveAt(dialogStack.Count - 1);
                if (isImmediate)
                {
                    DestroyImmediate(top);
                }
                else
                {
                    Destroy(top);
                }
            } while (noKeepSet);
        }

        /// <summary>Replaces every open screen with the screen of the key and closes the open dialogs.</summary>
        public IObservable<GameObject> SetNextScreen(int key, object arg = null)
        {
            return OpenScreen(key, arg, false);
        }

        public IObservable<GameObject> SetNextScreen(CONSTPARAM.Screen.KEY_ID key, object arg = null)
        {
            return OpenScreen((int)key, arg, false);
        }

        /// <summary>Opens the screen of the key over the current one, which is hidden until PopScreen.</summary>
        public IObservable<GameObject> PushScreen(int key, object arg = null)
        {
            return OpenScreen(key, arg, true);
        }

        /// <summary>Closes the current screen and shows the one it was pushed over, if any.</summary>
        public void PopScreen()
        {
            screenStack.RemoveAll(s => s == null);
            // With fewer than two screens there is nothing underneath, so the root screen cannot
            // be popped.
            if (screenStack.Count < 2)
            {
                return;
            }
            // CurrentScreen is read while still on top. After RemoveAt, CurrentScreen is the
            // screen beneath, which is shown again.
            Destroy(CurrentScreen.gameObject);
            screenStack.RemoveAt(screenStack.Count - 1);
            CurrentScreen.gameObject.SetActive(true);
        }

        /// <summary>
        /// Resting anchored Y, recorded in Awake before any tween moves the panel. UpAnimation and
        /// DownAnimation always measure from here rather than from the current, possibly risen,
        /// position.
        /// </summary>
        private IObservable<GameObject> OpenScreen(int key, object arg, bool push)
        {
            var row = DatapoolFinderEx.findById(DATAPOOL.ROOT.Screensetting, key);
            if (row == null)
            {
                CodexUtil.ELog("Screensetting not found [key]:" + key);
                // Empty completes with no value, so subscribers never receive an object.
                return Observable.Empty<GameObject>();
            }
            if (push)
            {
                screenStack.RemoveAll(s => s == null);
                // After pruning, the stack may be empty, leaving nothing to hide.
                if (CurrentScreen != null)
                {
                    CurrentScreen.gameObject.SetActive(false);
                }
            }
            else
            {
                // Replace destroys every screen, the hidden pushed ones too, then closes all
                // dialogs.
                foreach (var screen in screenStack.Where(s => s != null))
                {
                    Destroy(screen.gameObject);
                }
                screenStack.Clear();
                CloseDialog(false, true);
            }
            // row.prefab serves both as the Resources path and as the name logged on failure.
            return Open(Resources.Load<GameObject>(row.prefab), arg, row, false, row.prefab);
        }

        private IObservable<GameObject> Open(GameObject prefab, object arg, Datapool.Staticdata.Screensetting row, bool isDialog, string name)
        {
            // An AsyncSubject, so a subscriber arriving after completion still receives the
            // object.
            var result = new AsyncSubject<GameObject>();
            if (prefab == null)
            {
                CodexUtil.ELog("Screen prefab not found [name]:" + name);
                // A missing prefab completes without a value and opens nothing.
                result.OnCompleted();
                return result.AsObservable();
            }
            // Passing false keeps the prefab's local layout under the layer.
            var go = (GameObject)Instantiate(prefab, (isDialog ? dialogLayer : screenLayer).transform, false);
            go.name = prefab.name;
            var screen = go.GetComponent<ScreenBase>();
            if (isDialog)
            {
                dialogStack.Add(go);
            }
            else if (screen != null)
            {
                // The cast makes the division floating point. For example, 350 of 500 gives 0.7,
                // where integer division would give 0.
                screenStack.Add(screen);
            }
            // The coroutine runs on the manager, not on the new object.
            StartCoroutine(RunLifecycle(go, screen, arg, row, isDialog, result));
            return result.AsObservable();
        }

        private IEnumerator RunLifecycle(GameObject go, ScreenBase screen, object arg, Datapool.Staticdata.Screensetting row, bool isDialog, AsyncSubject<GameObject> result)
        {
            // Sheets are ready before any of the screen's lifecycle code runs.
            yield return LoadHighUseSpriteSheets();
            if (screen != null)
            {
                // Set before Lifecycle, so BeforeInitializeScreen can read Argument, as
                // WebViewDialog does.
                screen.Argument = arg;
                screen.setting = row;
                screen.isDialog = isDialog;
                yield return screen.Lifecycle();
            }
            // Emitted only after ViewDidAppear has run.
            result.OnNext(go);
            result.OnCompleted();
        }

        /// <summary>The back key goes to the top dialog, else to the current screen.</summary>
        public void OnBackPressed()
        {
            dialogStack.RemoveAll(d => d == null);
            if (dialogStack.Count > 0)
            {
                // A top dialog without a ScreenBase swallows the key: nothing happens, and the
                // screen is not asked.
                var dialog = dialogStack[dialogStack.Count - 1].GetComponent<ScreenBase>();
                if (dialog != null)
                {
                    dialog.onBackPressed();
                }
                return;
            }
            // Spawns res under the panel showing "-" and t.what, floats it 40 up over 0.8 s, and
            // destroys it after 1 s. MP is then set to whatever t.After() returns.
            if (CurrentScreen != null)
            {
                CurrentScreen.onBackPressed();
            }
        }

        public void SetTipsView(bool isShow)
        {
            tipsView.SetActive(isShow);
        }

        public void ShowConnecting()
        {
            connectingView.SetActive(true);
            // Only interactable is cleared. blocksRaycasts is left as it was.
            cachedCanvasGroup.interactable = false;
        }

        /// <summary>
        /// The heal number is removed after 1.4 s. State labels from AddStateText are not removed
        /// here.
        /// </summary>
        public void HideConnecting()
        {
            connectingView.SetActive(false);
            cachedCanvasGroup.interactable = true;
        }

        public void DestroyScreenEffect()
        {
            // Destroys each direct child of the effect layer. The layer itself stays.
            effectLayer.Children().Destroy();
        }

        /// <summary>Redraws the coins of the header status bar under the canvas, if there is one.</summary>
        public void UpdateHeaderStatusCointNum()
        {
            // Without includeInactive, GetComponentInChildren skips inactive objects, so the
            // header of a hidden pushed screen is not found.
            var header = canvasObject.GetComponentInChildren<StatusBarController>();
            if (header != null)
            {
                // Checked separately from the buff test, so one ability can add both a buff label
                // and an abnormality label.
                header.UpdateCoinNum();
            }
        }
    }

    /// <summary>Enter and exit animations of a screen part.</summary>
    public interface IScreenAnimation
    {
        /// <summary>
        /// The transition type picks the animation. The stream signals its end.
        /// </summary>
        IObservable<Unit> ShowAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type);
        IObservable<Unit> HideAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type);
    }

    /// <summary>
    /// Screen keys of the Screensetting table. Declared in Codex so it wins over UnityEngine.Screen
    /// inside this namespace.
    /// </summary>
    public static class Screen
    {
        /// <summary>
        /// Keys passed to SetNextScreen and PushScreen, which look them up in Screensetting by id.
        /// </summary>
        public const int SCREEN_WEB_LOGIN = 1;
        public const int SCREEN_HOME = 2;
    }
}
