using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    /// <summary>Holder of sprite sheets in SpriteLoader; reports its own destruction.</summary>
    public interface ISpriteUser
    {
        IObservable<ISpriteUser> OnDestroyAsSpriteUserObservable();
    }

    /// <summary>A cached sprite, the sheet that first loaded it and the number of sheets holding it.</summary>
    public class SpriteInfo
    {
        public int LoadCount;
        public Sprite SpriteImage;
        public string tpsheet;
    }

    /// <summary>One row of SpriteLoaderView: the sprite, its name and sheet, and its count.</summary>
    public class SpriteInfoCell : MonoBehaviour
    {
        [SerializeField]
        private Image spriteImage;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text countText;

        public void SetParam(SpriteInfo info)
        {
            spriteImage.sprite = info.SpriteImage;
            nameText.text = string.Format("{0} / {1}", info.tpsheet, info.SpriteImage != null ? info.SpriteImage.name : "");
            countText.text = info.LoadCount.ToString();
        }
    }

    /// <summary>
    /// Dropdown whose inspector-set onValueChanged call is kept as a target component and the name
    /// of its method that takes the new index.
    /// </summary>
    public class CustomDropDown : Dropdown
    {
        [SerializeField]
        private MonoBehaviour onValueChangedTarget;
        [SerializeField]
        private string onValueChangedMethod;

        private void Awake()
        {
            if (onValueChangedTarget != null)
            {
                var method = onValueChangedTarget.GetType().GetMethod(onValueChangedMethod);
                onValueChanged.AddListener(index => method.Invoke(onValueChangedTarget, new object[] { index }));
            }
        }
    }

    /// <summary>Loads from Resources, at once (sync) or on the next frame.</summary>
    public class ResourceLoader : SingletonBase<ResourceLoader>
    {
        public void LoadAsync<T>(string path, bool sync, Action<T> callback) where T : UnityEngine.Object
        {
            if (sync)
            {
                callback(Resources.Load<T>(path));
            }
            else
            {
                StartCoroutine(NextFrame(() => callback(Resources.Load<T>(path))));
            }
        }

        public IObservable<T[]> loadListAsync<T>(string path) where T : UnityEngine.Object
        {
            var subject = new AsyncSubject<T[]>();
            StartCoroutine(NextFrame(() =>
            {
                subject.OnNext(Resources.LoadAll<T>(path));
                subject.OnCompleted();
            }));
            return subject.AsObservable();
        }

        internal static IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }
    }
}

namespace AssetBundles
{
    /// <summary>
    /// Finds an asset by its file name anywhere in the asset folder, as a bundle manifest would, and
    /// loads it: "x.prefab" a GameObject, "x.mat" a Material, "x.png" the texture, or in an array
    /// the sprites, of sheet x.sprites; anything else as Resources finds it. Names are not
    /// case-sensitive.
    /// </summary>
    public class AssetBundleDownloader : Codex.SingletonBase<AssetBundleDownloader>
    {
        private static Dictionary<string, string> assetPaths;

        public static AssetBundleDownloader GetDownLoader()
        {
            return Instance;
        }

        private static string ResourcePath(string path)
        {
            if (assetPaths == null)
            {
                assetPaths = new Dictionary<string, string>();
                var root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
                if (Directory.Exists(root))
                {
                    foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                    {
                        var rel = file.Substring(root.Length + 1).Replace('\\', '/');
                        var ext = Path.GetExtension(rel);
                        var noExt = rel.Substring(0, rel.Length - ext.Length);
                        var key = (noExt + (ext == ".sprites" ? ".png" : ext)).ToLower();
                        assetPaths[key] = noExt;
                        var name = Path.GetFileName(key);
                        if (!assetPaths.ContainsKey(name))
                        {
                            assetPaths[name] = noExt;
                        }
                    }
                }
            }
            string found;
            return assetPaths.TryGetValue(path.ToLower(), out found) || assetPaths.TryGetValue(Path.GetFileName(path).ToLower(), out found) ? found : null;
        }

        private static UnityEngine.Object Load(string path)
        {
            var resPath = ResourcePath(path);
            if (resPath == null)
            {
                return null;
            }
            var ext = Path.GetExtension(path).ToLower();
            return Resources.Load(resPath, ext == ".prefab" ? typeof(GameObject) : ext == ".mat" ? typeof(Material) : ext == ".png" ? typeof(Texture2D) : typeof(UnityEngine.Object));
        }

        /// <summary>
        /// A missing asset goes to errorCallback with a null bundle name, or to callback as null
        /// when there is no errorCallback.
        /// </summary>
        public void GetAssetObject(string path, Action<UnityEngine.Object> callback, bool isAsync, Action<string> errorCallback = null)
        {
            Action load = () =>
            {
                var asset = Load(path);
                if (asset == null && errorCallback != null)
                {
                    errorCallback(null);
                }
                else
                {
                    callback(asset);
                }
            };
            Run(load, isAsync);
        }

        /// <summary>Every asset of type T at the path (all sprites of a sheet); null when none is there.</summary>
        public void GetAssetObjectArray<T>(string path, Action<UnityEngine.Object[]> callback, bool isAsync) where T : UnityEngine.Object
        {
            Run(() =>
            {
                var resPath = ResourcePath(path);
                var assets = resPath == null ? null : Resources.LoadAll<T>(resPath);
                callback(assets == null || assets.Length == 0 ? null : assets.Cast<UnityEngine.Object>().ToArray());
            }, isAsync);
        }

        private void Run(Action action, bool isAsync)
        {
            if (isAsync)
            {
                StartCoroutine(Codex.ResourceLoader.NextFrame(action));
            }
            else
            {
                action();
            }
        }
    }
}
