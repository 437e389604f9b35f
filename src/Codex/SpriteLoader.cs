/*
 * Tracks which owners hold which texture-packed sprite sheets, loads each sheet's sprites and
 * material once from asset bundles, and frees them when the last owner is destroyed.
 * LoadSpriteSheet records the caller as a user, hooks its destroy event, and either completes at
 * once, joins a load already in flight through a per-call subject, or starts the material and
 * sprite loads. RemoveSpriteSheetUser, driven by those destroy events, drops sheets left with no
 * users. A per-sprite LoadCount lets sprites shared across sheets survive until every sheet
 * holding them is gone. Freed assets are only queued, and UnloadUnusedAssets must be called to
 * release them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Codex
{
    public class SpriteLoader
    { 
        //各tpsheetから読み込んだ個々のSpriteは文字列（読んだ順に連なっている）を介して１つのTpsheetと結びついています
        private static Dictionary<string, string[]> loadedSpriteSheet = new Dictionary<string, string[]>();

        //各Tpsheetから読んだないSpriteはこのキャッシュに格納されています（loadedSpriteSheetにて参照している文字列はこのキャッシュに保持されたKeyです）
        private static Dictionary<string, SpriteInfo> cachedSpritesInfo = new Dictionary<string, SpriteInfo>();

        //各Tpsheetはそれぞれ対応していた1つ専用のMaterialとセットになっています
        private static Dictionary<string, Material> loadedMaterial = new Dictionary<string, Material>();

        //読み込み予定のSpritesheetリスト
        private static Dictionary<string, List<Subject<Unit>>> spriteLoadReservedObserverList = new Dictionary<string, List<Subject<Unit>>>();

        //個々のTpsheetは複数のユーザーから使われる可能性があるので、読み込み等には、専用のIFで
        private static Dictionary<string, List<ISpriteUser>> spriteUserDic = new Dictionary<string, List<ISpriteUser>>();

        //各ユーザーの死亡通知
        private static Dictionary<ISpriteUser, IDisposable> spriteUserDisposableDic = new Dictionary<ISpriteUser, IDisposable>();
        private static List<UnityEngine.Object> unloadReservedAsssetList = new List<UnityEngine.Object>(2048);

        /// <summary>
        /// Merging a finished load replaces the dictionary object, so a reference taken from this
        /// property earlier keeps showing the cache as it was then.
        /// </summary>
        public static Dictionary<string, SpriteInfo> CachedSpriteInfo
        {
            get { return cachedSpritesInfo; }
        }

        /// <summary>
        /// Looks the sheet up in master data by the enum's integer value as a string key, then
        /// loads its tpsheet name for the given user.
        /// </summary>
        public static IObservable<Unit> LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID key, ISpriteUser spriteUser)
        {
            var info = DATAPOOL.ROOT.Spritesheet[((int)key).ToString()];
            return LoadSpriteSheet(info.tpsheet, spriteUser);
        }


        /// <summary>
        /// Logs the name of each cached sprite that still has an image.
        /// </summary>
        public static void OutputAllSpritesName()
        {

            var keyList = cachedSpritesInfo.Keys;
            List<string> logList = new List<string>();
            foreach (var spriteName in keyList)
            {
                if (cachedSpritesInfo[spriteName].SpriteImage != null)
                {

                    logList.Add(cachedSpritesInfo[spriteName].SpriteImage.name);
                }
            }

            CodexUtil.DLog(logList.toString());
        }

        /// <summary>
        /// Two names that differ only in case both pass Distinct; after lowering, the second either
        /// waits on the first's subject or completes at once as already loaded.
        /// </summary>
        public static IObservable<Unit> LoadSpriteSheets(IEnumerable<string> tpsheets, ISpriteUser spriteUser)
        {
            List<IObservable<Unit>> observables = new List<IObservable<Unit>>();

            foreach (var tpsheet in tpsheets.Distinct())
            {
                observables.Add(LoadSpriteSheet(tpsheet, spriteUser));
            }

            return Observable.WhenAll(observables).AsUnitObservable();
        }

        /// <summary>
        /// Only ScreenManager.Instance may load a sheet it reports as high-use; anyone else is
        /// refused with a warning and gets an empty, already-completed observable.
        /// </summary>
        private static bool IsInvalidLoadRequest(string tpsheet, ISpriteUser spriteUser)
        {
            if (spriteUser != ScreenManager.Instance)
            {
                if(ScreenManager.Instance.IsHighUseSpriteSheet(tpsheet))
                {
                    CodexUtil.WLogOnDebugClient("Invalid SpriteLoad Request ".Color(Color.white) + tpsheet);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 各SpriteSheetはそれぞれ専用とし、Unloadします
        /// </summary>
        /// <param name="tpsheet"></param>
        /// <param name="spriteUser"> 各SpriteSuserが作成するMaskMatはloadedMaterialより取得するので、外部/長いライフサイクルを持つものはSpriteLoader.instanceを渡してください</param>
        /// <returns></returns>
        public static IObservable<Unit> LoadSpriteSheet(string tpsheet, ISpriteUser spriteUser)
        {
            // Every dictionary here is keyed by the lowered name, so "Battle" and "battle" are one
            // sheet.
            tpsheet = tpsheet.ToLower();

            if (IsInvalidLoadRequest(tpsheet, spriteUser))
            {
                return Observable.Empty<Unit>();
            }
        

            // A null user reaches this check only after IsInvalidLoadRequest, so for a high-use
            // sheet it is refused there with a warning instead of this error.
            if (spriteUser == null)
            {
                CodexUtil.ELog(string.Format("LoadSpriteSheet spriteUser is Null [sheet_name]:{0}", tpsheet));
                return Observable.Empty<Unit>();
            }

            if (!spriteUserDic.ContainsKey(tpsheet))
            {
                var userList = new List<ISpriteUser>();
                spriteUserDic.Add(tpsheet, userList);
            }

            if (!spriteUserDic[tpsheet].Contains(spriteUser))
            {
                spriteUserDic[tpsheet].Add(spriteUser);
            }

            //死亡通知はuserごとに一度でOK
            if (!spriteUserDisposableDic.ContainsKey(spriteUser))
            {
                // This single subscription per user is disposed in RemoveSpriteSheetUser,
                // whichever sheets the user held.
                var observableSpriteUser = spriteUser.OnDestroyAsSpriteUserObservable();
                var disposable = observableSpriteUser.Subscribe(destroyedSpriteUser =>
                {
                    RemoveSpriteSheetUser(destroyedSpriteUser);
                });

                spriteUserDisposableDic.Add(spriteUser, disposable);
            } 

            // A non-empty name array marks a finished load; the empty array stored below marks a
            // load in flight.
            if (loadedSpriteSheet.ContainsKey(tpsheet))
            {
                // ロード済みの場合はOnCompletedのObserverを返す
                if (loadedSpriteSheet[tpsheet].Count() > 0)
                {
                    return Observable.Empty<Unit>();
                } else
                {
                    // ロード中の場合はObserverリストに追加する
                    // Each caller during a load gets its own subject, which the load notifies once
                    // the sprites are cached.
                    var subject = new Subject<Unit>();
                    if (!spriteLoadReservedObserverList.ContainsKey(tpsheet))
                    {
                        var observableList = new List<Subject<Unit>>();
                        spriteLoadReservedObserverList.Add(tpsheet, observableList);
                    }
                    spriteLoadReservedObserverList[tpsheet].Add(subject);

                    // The caller waits on the subject until the load ends.
                    return subject;
                }
            }
            else
            {
                loadedSpriteSheet.Add(tpsheet, new string[0]);
            }

            // A material left over for a sheet that is being loaded anew is queued for unload and
            // replaced.
            if (loadedMaterial.ContainsKey(tpsheet))
            {
                CodexUtil.ELog("SpriteLoader Material is Duplicated. " + tpsheet);

                RemoveMaterial(tpsheet);
            }

            // A load whose sheet was freed meanwhile (its users all destroyed, so its user list
            // removed or replaced by a reload's) registers nothing.
            var users = spriteUserDic[tpsheet];

            //新しくTpsheetを捉えた場合のみ、Textureから取り直す、ノーマル=>attackとかあるので、単純にMaterial名で紐付けると駄目
            return Observable.WhenAll(
                AssetLoader.loadMaterial(tpsheet).ForEachAsync((m) => { if (spriteUserDic.findById(tpsheet) == users) loadedMaterial.Add(tpsheet, m); }),
                AssetLoader.fromABAll<Sprite>(tpsheet + ".png").ForEachAsync((result) =>
                {
                    if (spriteUserDic.findById(tpsheet) != users)
                    {
                        return;
                    }
                    // Built for this sheet only, then merged into the shared cache after the loop.
                    List<SpriteInfo> SpriteInfoList = new List<SpriteInfo>();
					var nameArr = result.Select(x => x.name).ToArray();

                    foreach (var spr in result)
                    {

                        //上書き登録はされないっぽいので、既に登録があれば、テクスチャは１つでいくという方針で、ちゃんと参照数も上げておく
                        SpriteInfo info = null;
                        // A sprite name already cached by another sheet reuses that entry instead
                        // of holding a second copy.
                        cachedSpritesInfo.TryGetValue(spr.name, out info);

                        if (info != null)
                        {
							//Spriteの名前が変わらないまま画像を更新する事はないので上書きロードしている。 なのでロジック変更の際はちゃんと画像を入れ替えるように対応するか、注意すること

                            if (info.SpriteImage.name != spr.name)
                            {
                                // On a name mismatch the entry is still added to the list but its
                                // LoadCount is not raised.
                                CodexUtil.ELog(string.Format("SpriteInfo Error [name]{0}, [request_name]:{1}:" ,info.SpriteImage.name, spr.name));
                            }
                            else
                            {
                                // Example: a sprite in sheets A and B goes 1 after A, 2 after B;
                                // freeing A brings it to 1, so it stays until B is freed too.
                                info.LoadCount ++;
                            }
                        }
                        else
                        {
                            // tpsheet is set only when the entry is created, so a shared sprite
                            // stays tied to the first sheet that cached it, and MaskMat returns
                            // that sheet's material.
                            info = new SpriteInfo
                            {
                                LoadCount = 1,
                                SpriteImage = spr,
                                tpsheet = tpsheet
                            };
                        }
                        SpriteInfoList.Add(info);
                    }

                    // Storing the names marks the sheet as loaded and gives RemoveSpriteSheet the
                    // list of counts to decrement.
                    loadedSpriteSheet[tpsheet] = nameArr;
                    // Union keeps the first of equal keys, so entries already cached win and only
                    // new names are added; ToDictionary throws if one sheet yields two sprites
                    // with the same name.
                    cachedSpritesInfo = cachedSpritesInfo.Union(SpriteInfoList.ToDictionary(t => t.SpriteImage.name), new SpriteKeySet()).
                        ToDictionary(t => t.Key, t => t.Value);

                    // ロード完了なので、Observerに送信する
                    if (spriteLoadReservedObserverList.ContainsKey(tpsheet))
                    {
						// Each waiting caller's subject emits once then completes; removing the
						// list afterwards leaves later requests to take the already-loaded path.
						foreach (Subject<Unit> subject in spriteLoadReservedObserverList[tpsheet])
                        {
                            subject.OnNext(Unit.Default);
                            subject.OnCompleted();
                        }

                        spriteLoadReservedObserverList.Remove(tpsheet);
                    }
                })
            );
        }


        /// <summary>
        /// Runs from each user's destroy subscription; it frees every sheet whose user list is
        /// empty, not only the sheets this user held.
        /// </summary>
        public static void RemoveSpriteSheetUser(ISpriteUser destroyedSpriteUser) 
        {
            foreach (var tpsheetName in spriteUserDic.Keys)
            {
                if (spriteUserDic[tpsheetName].Contains(destroyedSpriteUser))
                {
                    spriteUserDic[tpsheetName].Remove(destroyedSpriteUser);
                }
            }

            //誰も使ってない
            var _removeList = new List<string>();
            // Names are collected first because removing entries from spriteUserDic while
            // iterating its Keys would throw.
            foreach (var tpsheetName in spriteUserDic.Keys)
            {
                if (spriteUserDic[tpsheetName].Count() == 0)
                {
                    _removeList.Add(tpsheetName);
                }
            }
            
            foreach (var tpsheetName in _removeList)
            {
                // Removing the user list last makes any load still in flight for this sheet fail
                // its identity check and register nothing.
                RemoveSpriteSheet(tpsheetName);
                RemoveMaterial(tpsheetName);
                spriteUserDic.Remove(tpsheetName);
            }

            // Disposing ends the destroy subscription, so a later load by the same object
            // subscribes afresh.
            if (spriteUserDisposableDic.ContainsKey(destroyedSpriteUser))
            {
                spriteUserDisposableDic[destroyedSpriteUser].Dispose();
                spriteUserDisposableDic.Remove(destroyedSpriteUser);
            }
        }


        /// <summary>
        /// スプライトをロードする
        /// </summary>
        /// <param name="spriteName"></param>
        public static Sprite loadSprite(string spriteName)
        {
            try
            {
                SpriteInfo info = null;

                if (!cachedSpritesInfo.TryGetValue(spriteName, out info))
                {
                    CodexUtil.WLog("sprite not found "+ spriteName.Color(Color.red));
                }
                if (info != null)
                {
                    if (info.SpriteImage != null)
                    {
                        return info.SpriteImage;
                    }
                    else
                    {
                        CodexUtil.ELog(string.Format("sprite is null [spriteName]: {0}",spriteName));
                    }
                }
                else
                {
                    CodexUtil.WLog("sprite not found_2 " + spriteName.Color(Color.red));
                    //ロードに失敗してるのでダンプしていく

                    var list = cachedSpritesInfo.Select(x => x.Value.SpriteImage.name).ToList();
                    // On a miss, every cached sprite name is written out to help find which sheet
                    // failed to load.
                    CodexUtil.OutputLog("SpriteLoadError: " + spriteName, list);
                }
            }
            catch (Exception ex) {
                CodexUtil.ELog("spriteName = " + spriteName + ", ex : ", ex);
            }
            return null;
        }

        /// <summary>
        /// Maps a sprite name to its entry, then to the material loaded for that entry's sheet;
        /// null if the sprite or material is absent.
        /// </summary>
        public static Material MaskMat(string spriteName)
        {
            try 
            {
                SpriteInfo info = null;
                if (!cachedSpritesInfo.TryGetValue(spriteName, out info))
                {
                    CodexUtil.WLog("not found material " + spriteName.Color(Color.red));
                }
                if (info != null)
                {
                    return loadedMaterial.findById(info.tpsheet);
                }

            }
            catch (Exception ex){
                CodexUtil.ELog("spriteName = " + spriteName + ", ex : ", ex);
            }
            return null;
        }

        /// <summary>
        /// Assets queued by RemoveMaterial and RemoveSpriteSheet are only released here, through
        /// Resources.UnloadAsset, then the queue is emptied.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
            for (int i = 0; i < unloadReservedAsssetList.Count; i++)
            {
                Resources.UnloadAsset(unloadReservedAsssetList[i]);
            }
            unloadReservedAsssetList.Clear();
        }

        private static void AddUloadReservedAssetList(UnityEngine.Object asset)
        {
            if (asset == null)
            {
                return;
            }

            unloadReservedAsssetList.Add(asset);
        }

        /// <summary>
        /// Queues the material's main texture and the material itself, then forgets the sheet's
        /// material.
        /// </summary>
        private static void RemoveMaterial(string tpsheet)
        {
            if (loadedMaterial.ContainsKey(tpsheet))
            {
                if (loadedMaterial[tpsheet] != null)
                {
                    var tex = loadedMaterial[tpsheet].mainTexture;
                    if (tex != null)
                    {
                        AddUloadReservedAssetList(tex);
                    }

                    AddUloadReservedAssetList(loadedMaterial[tpsheet]);
                }
                loadedMaterial.Remove(tpsheet);
            }
        }

        /// <summary>
        /// Decrements the count of each sprite the sheet loaded; at zero the sprite is queued, its
        /// image reference cleared and its entry removed, while shared sprites with counts left are
        /// kept.
        /// </summary>
        private static void RemoveSpriteSheet(string tpsheet)
        {
            if (loadedSpriteSheet.ContainsKey(tpsheet))
            {
                var spriteList = loadedSpriteSheet[tpsheet];
                Texture2D texture = null;
                foreach (var spr in spriteList)
                {
                    SpriteInfo info = null;
                    cachedSpritesInfo.TryGetValue(spr, out info);
                    if (info != null)
                    {
                        if (--info.LoadCount == 0)
                        {
                            if (info.SpriteImage != null)
                            {
                                // Only the texture of the first sprite to reach zero is queued for
                                // this sheet.
                                if (texture == null)
                                {
                                    texture = info.SpriteImage.texture;
                                }
                                AddUloadReservedAssetList(info.SpriteImage);
                                info.SpriteImage = null;
                            }
                            cachedSpritesInfo.Remove(spr);
                        }
                    }
                }
                if (texture != null)
                {
                    AddUloadReservedAssetList(texture);
                }

                loadedSpriteSheet.Remove(tpsheet);
            }
        }

        /// <summary>
        /// Compares cache pairs by sprite name alone, so Union treats a new entry with a cached
        /// name as a duplicate.
        /// </summary>
        private class SpriteKeySet : IEqualityComparer<KeyValuePair<string, SpriteInfo>>
        {
            public bool Equals(KeyValuePair<string, SpriteInfo> p1, KeyValuePair<string, SpriteInfo> p2)
            {
                return p1.Key == p2.Key;
            }

            public int GetHashCode(KeyValuePair<string, SpriteInfo> p)
            {
                return p.Key.GetHashCode();
            }
        }
    }
}
