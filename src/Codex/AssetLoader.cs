using System;
using System.Linq;
using UniRx;
using UnityEngine;
using AssetBundles;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Codex
{
    /// <summary>
    /// アセットのロード機能クラス
    /// </summary>
    public class AssetLoader
    {
        /// <summary>
        /// アセットをロードする（非推奨）
        /// </summary>
        public static UniRx.IObservable<T> fromAB<T>(string path) where T : UnityEngine.Object
        {
            AssetBundleDownloader abDownloader;
            var subject = new UniRx.AsyncSubject<T>();
            var stackTrace = StackTraceUtility.ExtractStackTrace();
            abDownloader = AssetBundleDownloader.GetDownLoader();
            if (abDownloader != null)
            {
                abDownloader.GetAssetObject(path, (UnityEngine.Object result) =>
                {
                    var cast = result as T;

                    if (cast == null && result != null)
                    {
                        subject.OnError(new Exception(
                            string.Format(
                            "[path]:{0} , [result.name]:{1} , [resultType]:{2} , [T]:{3}",
                            path,
                            result.name,
                            result.GetType(),
                            typeof(T))));
                        return;
                    }
                    subject.OnNext(cast);
                    subject.OnCompleted();
                }, true,
                (string bundleName) =>
                {
                    if (bundleName == null)
                    {
                        subject.OnError(new Exception(
                            string.Format("[path]:{0} ,[T]:{1}",
                            path, typeof(T))));
                    }
                });
            }
            else
            {
                subject.OnError(new Exception("fromAB :: AssetBundleDownloader is Null"));
            }
            return subject.AsObservable().CatchIgnore((Exception ex) =>
            {
                CodexUtil.ELog(ex + "\n [stackTrace] " + stackTrace);
            });
        }

        /// <summary>
        /// アセットをロードする（非推奨）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public static UniRx.IObservable<T[]> fromABAll<T>(string path) where T : UnityEngine.Object
        {
            path = RegeneratePath(path, ".tps");
            var subject = new UniRx.AsyncSubject<T[]>();
            var abDownloader = AssetBundleDownloader.GetDownLoader();
            abDownloader.GetAssetObjectArray<T>(path, (UnityEngine.Object[] results) =>
            {
                if (results == null)
                {
                    CodexUtil.ELog(path + "fromABAll loaderror");
                    subject.OnNext(new T[0]);
                }
                else
                {
                    var val = results.Select(t => t as T).ToArray();
                    subject.OnNext(val);
                }
                subject.OnCompleted();
            }, true);

            return subject.AsObservable();
        }

        /// <summary>
        /// リソースから同期的にアセットをロードする（非推奨）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public static UniRx.IObservable<T> fromABSync<T>(string path) where T : UnityEngine.Object
        {
            var subject = new UniRx.AsyncSubject<T>();
            AssetBundleDownloader.GetDownLoader().GetAssetObject(path, (UnityEngine.Object result) =>
                                                                 {
                var cast = result as T;

                if (cast == null)
                {
                    CodexUtil.ELog(path + "  fromABSync loaderror.");
                }
                subject.OnNext(cast);
                subject.OnCompleted();
            }, false);

            return subject.AsObservable();
        }

        /// <summary>
        /// Resources.Loadからアセットをロードする
        /// </summary>
        public static UniRx.IObservable<T> fromRes<T>(string path) where T : UnityEngine.Object
        {
            var subject = new UniRx.AsyncSubject<T>();

            ResourceLoader.Instance.LoadAsync<T>(path, false, (T loadObject) =>
            {
                subject.OnNext(loadObject);
                subject.OnCompleted();
            });
            return subject.AsObservable();
        }

        /// <summary>
        /// Resources.Loadからアセットをロードする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public static UniRx.IObservable<T[]> fromResAll<T>(string path) where T : UnityEngine.Object
        {
            return ResourceLoader.Instance.loadListAsync<T>(path);
        }

        /// <summary>
        /// Prefabをロードする
        /// </summary>
        public static UniRx.IObservable<GameObject> loadPrefab(string assetName)
        {
            string path = RegeneratePath(assetName + ".prefab");
            return fromAB<GameObject>(path);
        }

        /// <summary>
        /// スプライトをロードする
        /// </summary>
        public static UniRx.IObservable<Sprite> loadSprite(string assetName)
        {
            string path = RegeneratePath(assetName + ".png");
            return fromAB<Texture2D>(path).Select(t => t.CreateSprite());
        }

        /// <summary>
        /// マテリアルをロードする
        /// </summary>
        public static UniRx.IObservable<Material> loadMaterial(string assetName)
        {
            string path = RegeneratePath(assetName + ".mat");
            return fromAB<Material>(path);
        }

        /// <summary>
        /// アセットのパスを生成する
        /// </summary>
        static string RegeneratePath(string assetName, string addstr = "")
        {
            return assetName;
        }
    }
}
