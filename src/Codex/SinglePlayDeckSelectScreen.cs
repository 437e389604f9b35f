/*
 * Shows five deck pages for single play, each page holding four guardian columns, and starts a
 * battle from the chosen deck. BeforeInitializeScreen loads sprites, builds the page cells and
 * collects the columns, then wires the page index, the AI window and the auto button.
 * InitializeScreen wires the start and AI buttons. Each page change, and each return from the deck
 * screen, runs resetDeckGuardian, which fills the current page's columns and renders up to four 3D
 * models through cameras into four shared render textures. SetHelper supplies the helper that
 * fills the last model slot and whose uid StartBattle sends.
 */
using Datapool.Staticdata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Codex.Api;

namespace Codex
{
    public class SinglePlayDeckSelectScreen : ScreenBase
    {
        [SerializeField]
        private GameObject deckCameraRes;
        [SerializeField]
        private GameObject guardianLight1;
        [SerializeField]
        private GameObject guardianLight2;
        [SerializeField]
        private RenderTexture gTexture1;
        [SerializeField]
        private RenderTexture gTexture2;
        [SerializeField]
        private RenderTexture gTexture3;
        [SerializeField]
        private RenderTexture gTexture4;
        /// <summary>
        /// The four render textures, indexed by model slot; the camera for slot n renders into
        /// decks[n].
        /// </summary>
        private RenderTexture[] decks;
        [SerializeField]
        private ScrollRectSnap scrollViewSnap;
        [SerializeField]
        private Text currentIndexText;
        [SerializeField]
        private GameObject pagingLayer;
        [SerializeField]
        private GameObject leftArrow;
        [SerializeField]
        private GameObject rightArrow;
        [SerializeField]
        private GameObject deckSetPrefab;
        [SerializeField]
        private Button deckButton;
        [SerializeField]
        private PagingFotterView pagingFotter;
        [SerializeField]
        private GameObject roomGuardianCellLayout;
        [SerializeField]
        private Button StartButton;
        [SerializeField]
        private Button aiSetButton;
        [SerializeField]
        private GameObject aiWindowRes;
        [SerializeField]
        private AutoButtonController autoButton;
        [SerializeField]
        private Image Thumbnail;
        [SerializeField]
        private Text LevelText;
        [SerializeField]
        private GameObject LevelContainer;
        /// <summary>
        /// Zero-based page index. BeforeInitializeScreen replaces this initial 1 with the stored
        /// deck or the Argument.
        /// </summary>
        private int currentDeckIndex = 1;
        /// <summary>
        /// Treated as page-major with four columns per page, so column c of page p sits at p * 4 +
        /// c; page 2, column 1 is entry 9.
        /// </summary>
        private GuardianDeckCell2[] columnList;
        private PlayerGuardianInfo[] deckSet;
        private PlayerGuardianInfo helper;
        private helper_gd_t helperGd;
        /// <summary>
        /// Set when the deck button pushes the deck screen. OnEnable clears it and refreshes the
        /// models once on return.
        /// </summary>
        private bool isGoDeck;
        /// <summary>
        /// The AI loops reach column (formationMax - 1) * 4 + 3, so columnList needs formationMax *
        /// 4 entries; with formationMax 5 that is 20.
        /// </summary>
        [SerializeField, ReadOnly]
        private int formationMax;
        private AIWindowController aiWindow;
        /// <summary>
        /// Stays true until ViewDidAppear and is passed as firstLoad on each page change.
        /// </summary>
        private bool isFirstLoad = true;

        private helper_list_t helperUser;

        protected override void OnDestroy()
        {
            Thumbnail = null;
            base.OnDestroy();
        }

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield return Observable.StartAsCoroutine<Unit>(SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.BATTLEPARTS_AICHAT, this));

            // Distinct loads each guardian ID once, even when several owned guardians share it.
            var haveGuardians = DATAPOOL.ROOT.HaveGuardians().Select(x => x.sd.ID).Distinct().ToArray();
            yield return Observable.StartAsCoroutine<Unit>(ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(haveGuardians, GuardianThumnailType.Icon, this));

            formationMax = UserData.FormationMax();
            // SelectMany runs the push on every click. isGoDeck is set first so that OnEnable
            // refreshes the models on return.
            deckButton.OnClickAsObservable().SelectMany(_ =>
            {
                this.isGoDeck = true;
                return SingletonBase<ScreenManager>.Instance.PushScreen(24, currentDeckIndex);
            }).Subscribe().AddTo(this);

            this.scrollViewSnap.InitPageNum(5, 1);
            this.pagingFotter.SetMaxPage(5);

            //前回のデッキから
            this.currentDeckIndex = UserData.deckIndex - 1;
            // UserData.deckIndex is one-based, hence the minus one. An int Argument overrides it;
            // for any other type, as int? gives null and the stored deck is kept.
            if (this.Argument != null)
            {
                var arg = this.Argument as int?;
                if (arg != null)
                {
                    this.currentDeckIndex = (int)arg;
                }
            }
            this.scrollViewSnap.hIndex.Value = currentDeckIndex;
            this.scrollViewSnap.horizontalPages = 5;
            this.scrollViewSnap.verticalPages = 1;
            this.scrollViewSnap.forcePositionUpdate = true;

            //テクスチャ
            if (this.decks == null)
            {
                // Built only once, so a later run reuses the same array.
                this.decks = new RenderTexture[] { gTexture1, gTexture2, gTexture3, gTexture4 };
            }

            //レイアウト
            for (int i = 0; i < 5; i++)
            {
                // Every page's four RawImages point at the same gTexture1 to gTexture4, so only
                // one page's models can be shown at a time, and each page change must reload them.
                var guardianCell = roomGuardianCellLayout.Add(deckSetPrefab);
                guardianCell.Child("Column1/Guardian").GetComponent<RawImage>().texture = gTexture1;
                guardianCell.Child("Column2/Guardian").GetComponent<RawImage>().texture = gTexture2;
                guardianCell.Child("Column3/Guardian").GetComponent<RawImage>().texture = gTexture3;
                guardianCell.Child("Column4/Guardian").GetComponent<RawImage>().texture = gTexture4;
            }

            //列を取り出す
            this.columnList = this.gameObject.Descendants()
                .Where(go => { return go.name.StartsWith("Column"); })
                .OfComponent<GuardianDeckCell2>().ToArray();

            // Each column learns its own position in columnList, the same index the p * 4 + c rule
            // uses.
            for (int i = 0; i < this.columnList.Length; i++)
            {
                this.columnList[i].SetCellIndex(i);
            }

            //ページング処理
            var pagingPointList = this.pagingLayer.Children().OfComponent<Image>().ToArray();
            // pagingPointList[value] needs one dot per page. With 5 pages, value 0 hides the left
            // arrow and value 4 hides the right.
            this.scrollViewSnap.hIndex.ObserveEveryValueChanged(value => value.Value)
            .Subscribe(value =>
            {
                this.currentDeckIndex = value;
                this.currentIndexText.text = (value + 1).ToString();
                foreach (var img in pagingPointList)
                {
                    img.sprite = SpriteLoader.loadSprite("g_page0");
                }
                pagingPointList[value].sprite = SpriteLoader.loadSprite("g_page1");
                leftArrow.SetActive(value == 0 ? false : true);
                rightArrow.SetActive(!(value + 1 == scrollViewSnap.horizontalPages));
                //ガーディアン画像をセット
                resetDeckGuardian(true, isFirstLoad);
            })
            .AddTo(this);

            // The AI window is built from its resource and filled with four localized texts.
            this.aiWindow = base.gameObject.Add(aiWindowRes, TransformCloneType.KeepOriginal, false).GetComponent<AIWindowController>();
            aiWindow.SetSinglePlayDesign();
            var file1 = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_ORGANIZATION_A_10, new object[] { });
            var file2 = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_ORGANIZATION_A_11, new object[] { });
            var file3 = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_ORGANIZATION_A_12, new object[] { });
            var file4 = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_ORGANIZATION_A_17, new object[] { });
            aiWindow.Create(new string[] { file1, file2, file3, file4 });

            // A replaced entry's Key is a column position within a page, so it is applied to that
            // column on each of the first formationMax pages; Key 2 with formationMax 5 updates
            // columns 2, 6, 10, 14 and 18.
            aiWindow.aiSetting.ObserveReplace().Subscribe(replace =>
            {
                for (int i = 0; i < formationMax; i++)
                {
                    this.columnList[i * 4 + replace.Key].SetUpdateAI(replace.NewValue.ai);
                }
            })
            .AddTo(this);

            // 3D children whose names start with GuardianTo2DLight survive the purge in
            // resetDeckGuardian; all other 3D children are destroyed on each refresh.
            this.Add3DObject(guardianLight1);
            this.Add3DObject(guardianLight2);

            //オートボタンのリアクティブセット
            autoButton.AutoRP
                .Subscribe(flag =>
                {
                    // The auto flag is passed to every column on every page, not only the current
                    // one.
                    foreach (var column in columnList)
                    {
                        column.SetVisibleAI(flag);
                    }
                })
                .AddTo(this);
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();

            // Clicks are ignored while canDeckStart fails. ThrottleFirst then drops further clicks
            // for 5 seconds after one passes, so a quick double tap does not run StartBattle
            // twice.
            this.StartButton.OnClickAsObservable()
                .Where(_ => UserData.canDeckStart(currentDeckIndex))
                .ThrottleFirst(TimeSpan.FromMilliseconds(5000))
                .SelectMany(_ => StartBattleAsync())
                .Subscribe(_ => CodexUtil.DLog("startbuttonclick"))
                .AddTo(this);

            //AISetボタンをタップさせたらAI設定画面を出す
            this.aiSetButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    aiWindow.SetActive(true);
                })
                .AddTo(this);

            //セットされているAIを反映させる
            for (int i = 0; i < this.formationMax; i++)
            {
                foreach (var aiChara in this.aiWindow.aiSetting.Values)
                {
                    this.columnList[i * 4 + aiChara.index].SetUpdateAI(aiChara.ai);
                }
            }
        }

        public override void AisingAction()
        {
            // The check does not depend on i. With a non-empty deckSet, the first pass either
            // starts the battle or finds the deck not startable, and the loop then ends without
            // starting; an empty deckSet goes straight to the base action.
            for (int i = 0; i < this.deckSet.Count(); i++)
            {
                if (UserData.canDeckStart(currentDeckIndex)) //デッキの編成がオッケーなら
                {
                    Observable.StartAsCoroutine(StartBattleAsync());
                    return;
                }
            }
            base.AisingAction();
        }

        private IObservable<Unit> StartBattleAsync()
        {
            // FromCoroutine runs StartBattle once per subscription, so each click the start
            // button's SelectMany accepts starts its own run.
            return Observable.FromCoroutine(StartBattle);
        }

        private IEnumerator StartBattle()
        {
            SingletonBase<ScreenManager>.Instance.SetTipsView(true);

            // Each RPC is awaited before the next step, so the stage start is sent only after the
            // formation call completes.
            yield return Observable.StartAsCoroutine<Unit>(ObservableJRpc.GuardianSetformation(currentDeckIndex));

            // helperGd comes from SetHelper and must be set by now.
            yield return Observable.StartAsCoroutine<Unit>(ObservableJRpc.StageStart(DATAPOOL.ROOT.stageId, helperGd.uid));

            var gameData = new GameInitializeData
            {
                roomId = "single",
                stageId = DATAPOOL.ROOT.stageId
            };
            PhotonManager.offlineMode();
            PhotonManager.Instance.SetPlayerProperty();
            // GameInitializeData carries the stage id and the fixed room name "single" to screen
            // 10.
            this.SetNextScreen(10, gameData).Subscribe().AddTo(this);
        }

        #region
        private void OnEnable()
        {
            // This only refreshes after a return from the deck screen, not on every enable.
            if (this.isGoDeck)
            {
                this.isGoDeck = false;
                resetDeckGuardian();
            }
        }


        /// <summary>
        /// デッキに登録されているガーディアンのモデルを更新する
        /// </summary>
        /// <param name="isSwipeOrFirst"></param>
        /// <param name="firstLoad"></param>
        public void resetDeckGuardian(bool isSwipeOrFirst = false, bool firstLoad = false)
        {
            var sw = new Stopwatch();
            sw.Start();
            // getDeck takes the one-based deck number, so page 0 reads deck 1.
            deckSet = UserData.getDeck(this.currentDeckIndex + 1);

            // Start stays disabled unless the first three entries are all set.
            StartButton.interactable = !deckSet.Take(3).Any(p => p == null);

            CodexUtil.DLog("currentDeckIndex = " + currentDeckIndex);
            // All columns on all pages are cleared, so only the current page shows guardians after
            // the refresh.
            foreach (var column in this.columnList)
            {
                column.unsetGuardian();
            }

            int j = 0;
            int k = 0;
            // currentDeckIndex * 3 + j + currentDeckIndex equals currentDeckIndex * 4 + j. j
            // counts empty entries too, so each entry keeps its own column even when an earlier
            // one is null.
            for (int i = 0; i < deckSet.Length - 1; i++)
            { // 助っ人の分を4枚目から追加する必要があるのでブッこ抜く
                if (deckSet[i] != null)
                {
                    k += 1;
                    this.columnList[this.currentDeckIndex * 3 + j + this.currentDeckIndex].setGuardianInfo(deckSet[i]);
                }
                j++;
            }
            // After the loop, j equals deckSet.Length - 1. With four entries on page 2, the deck
            // fills columns 8 to 10 and the helper takes column 11.
            this.columnList[this.currentDeckIndex * 4 + j].setGuardianInfo(helper, helperGd, helperUser);
            j++;

            // This removes the previous page's models and their cameras before the new ones load.
            Children3dObject().Where(g => !g.name.StartsWith("GuardianTo2DLight")).Destroy();

            // Slots 0-2 take the deck's models and slot 3 takes the helper; each is offset by 140
            // units per slot so its camera frames only that model. A load that ends after the next
            // reset (a page change) places nothing, since deckSet is then another array.
            var deck = deckSet;
            for (int i = 0; i < 4; i++)
            {
                // A for loop shares one i across all iterations, so the closures need this copy;
                // without it, every callback would see the final value.
                var index = i;
                if (i == 3)
                {
                    // The helper's model always takes slot 3, so its camera renders into decks[3].
                    AssetLoader.fromAB<GameObject>(helper.prefab3d).ForEachAsync(prefab =>
                    {
                        if (deck != deckSet) return;
                        var go = this.Add3DObject(prefab);
                        go.transform.position += Vector3.right * (index + 1) * 140;

                        //カメラ貼る
                        var camera = go.Add(deckCameraRes);
                        camera.GetComponent<ScreenGuardianCamera>().SetTargetGuardianModel(go, helper.sd, setting.screen_key);
                        camera.GetComponent<UnityEngine.Camera>().targetTexture = decks[index];

                        // This is the same column as currentDeckIndex * 4 + index.
                        columnList[this.currentDeckIndex * 3 + index + this.currentDeckIndex].LoadedSetting();
                    }).Subscribe().AddTo(this);
                    continue;
                }

                // Deck slots 0 to 2 load a model only for a set entry; a null entry leaves that
                // slot without one.
                if (deckSet.Length > index && deckSet[index] != null)
                {
                    //3Dオブジェクトを呼び出した時点で位置調整しとく
                    CodexUtil.DLog("deckSet[i] == " + deckSet[index].prefab3d);
                    AssetLoader.fromAB<GameObject>(deckSet[index].prefab3d).ForEachAsync(prefab =>
                    {
                        if (deck != deckSet) return;
                        var go = this.Add3DObject(prefab);
                        go.transform.position += Vector3.right * (index + 1) * 140;

                        //カメラ貼る
                        var camera = go.Add(deckCameraRes);
                        // The guard above ensures deckSet is still the array this load began with,
                        // so deckSet[index] is the same entry.
                        camera.GetComponent<ScreenGuardianCamera>().SetTargetGuardianModel(go, deckSet[index].sd, setting.screen_key);
                        camera.GetComponent<UnityEngine.Camera>().targetTexture = decks[index];

                        columnList[this.currentDeckIndex * 4 + index].LoadedSetting();
                    }).Subscribe().AddTo(this);
                }
            }

            // deckSet[3] requires at least four entries. With exactly four, it is the entry the
            // column loop skips, and it is shown here as a thumbnail with its level instead.
            var thumnailTarget = deckSet[3];
            if (thumnailTarget != null)
            {
                this.Thumbnail.sprite = thumnailTarget.sd.thumbnail();
                this.Thumbnail.material = thumnailTarget.sd.Material();
                this.Thumbnail.gameObject.SetActive(true);
                this.LevelText.text = thumnailTarget.Level.ToString();
                this.LevelContainer.SetActive(true);
            }
            else
            {
                this.Thumbnail.gameObject.SetActive(false);
                this.LevelContainer.SetActive(false);
            }

            sw.Stop();
            CodexUtil.DLog("assetloader.fromab lap = " + sw.ElapsedMilliseconds);
        }
        #endregion

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // From now on, page changes pass firstLoad as false.
            isFirstLoad = false;
        }

        /// <summary>
        /// This must run before resetDeckGuardian, which reads helper.prefab3d, and before
        /// StartBattle, which sends helperGd.uid.
        /// </summary>
        public void SetHelper(PlayerGuardianInfo info, helper_gd_t gd, helper_list_t user)
        {
            helper = info;
            helperGd = gd;
            helperUser = user;
        }
    }
}
