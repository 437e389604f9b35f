// Stand-in for UnityEngine asset loading: Resources reads the asset folder
// (<program dir>/Resources): *.prefab JSON objects, *.sprites sprite sheets (blank art), *.mat
// materials, *.txt/*.json/*.bytes text assets. Also the asset types themselves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static string Folder { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); } }
        static readonly string[] kinds = { ".prefab", ".mat", ".sprites", ".png", ".txt", ".json", ".bytes" };
        static readonly Dictionary<string, Object[]> cache = new Dictionary<string, Object[]>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type) { return FindIn(Path.Combine(Folder, path), type); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type) { return FindAllIn(Path.Combine(Folder, path), type); }

        public static void UnloadAsset(Object assetToUnload)
        {
            // Only drops the cache entries that hold the asset, so a later Load builds fresh
            // objects; Unity frees the asset's memory.
            foreach (var key in cache.Where(p => p.Value.Contains(assetToUnload)).Select(p => p.Key).ToArray()) cache.Remove(key);
        }
        /// <summary>
        /// Unloads nothing and hands back a plain AsyncOperation; Unity frees assets that are no
        /// longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void Reset() { cache.Clear(); }

        // First asset of the given type at "dir/name" (any extension), in the order of `kinds`.
        internal static Object FindIn(string pathNoExt, Type type)
        {
            foreach (var kind in kinds)
            {
                var hit = Assets(pathNoExt + kind).Select(a => Pick(a, type)).FirstOrDefault(a => a != null);
                if (hit != null) return hit;
            }
            return null;
        }

        internal static Object[] FindAllIn(string path, Type type)
        {
            var files = kinds.Select(k => path + k).Where(File.Exists).ToList();
            if (Directory.Exists(path)) files.AddRange(Directory.GetFiles(path, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal));
            return files.SelectMany(f => Assets(f)).Select(a => Pick(a, type)).Where(a => a != null).ToArray();
        }

        static Object Pick(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset)) return asset;
            var go = asset as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        // All assets of one file (a sheet gives its texture and then its sprites), loaded once.
        internal static Object[] Assets(string file)
        {
            Object[] found;
            if (cache.TryGetValue(file, out found)) return found;
            if (!File.Exists(file)) return new Object[0];
            var name = Path.GetFileNameWithoutExtension(file);
            var ext = Path.GetExtension(file).ToLowerInvariant();
            switch (ext)
            {
                case ".prefab": found = new Object[] { PrefabLoader.Load(JObject.Parse(File.ReadAllText(file))) }; break;
                case ".sprites":
                    // Art stays blank: the texture is fixed at 1024 by 1024 and every sprite rect
                    // at 100 by 100, where Unity uses the image's real sizes.
                    var tex = new Texture2D(1024, 1024) { name = name };
                    found = new Object[] { tex }.Concat(JArray.Parse(File.ReadAllText(file)).Select(t =>
                        (Object)Sprite.Create(tex, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f)).Named((string)t))).ToArray();
                    break;
                case ".png":
                    // A PNG gives a blank 100 by 100 texture whatever the file holds; Unity
                    // decodes the image at its real size.
                    var png = new Texture2D(100, 100) { name = name };
                    found = new Object[] { png, png.CreateSpriteAsset() };
                    break;
                case ".mat":
                    var json = JObject.Parse(File.ReadAllText(file));
                    var mat = new Material(Shader.Find((string)json["shader"] ?? "Standard")) { name = name };
                    var texName = (string)json["texture"];
                    if (texName != null)
                        mat.mainTexture = SheetTexture(Path.Combine(Path.GetDirectoryName(file), texName))
                            ?? SheetTexture(Path.Combine(Folder, texName)) ?? new Texture2D(1024, 1024) { name = texName };
                    found = new Object[] { mat };
                    break;
                case ".txt":
                case ".json":
                case ".bytes":
                    found = new Object[] { new TextAsset(File.ReadAllBytes(file)) { name = name } };
                    break;
                default: found = new Object[0]; break;
            }
            return cache[file] = found;
        }

        static Texture SheetTexture(string pathNoExt) { return Assets(pathNoExt + ".sprites").Concat(Assets(pathNoExt + ".png")).OfType<Texture>().FirstOrDefault(); }

        static Object Named(this Object o, string name) { o.name = name; return o; }
    }

    // Builds an inactive template GameObject from the prefab JSON format of the contract.
    internal static class PrefabLoader
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Load(JObject json)
        {
            var fill = new List<KeyValuePair<object, JObject>>();
            var root = Build(json, null, fill);
            root.template = true;
            foreach (var f in fill) SetFields(f.Key, f.Value, root);
            return root;
        }

        static GameObject Build(JObject json, Transform parent, List<KeyValuePair<object, JObject>> fill)
        {
            var go = new GameObject((string)json["name"] ?? "GameObject");
            go.m_active = (bool?)json["active"] ?? true;
            if (parent != null) go.transform.Attach(parent);
            foreach (JObject c in (JArray)json["components"] ?? new JArray())
            {
                var type = FindType((string)c["type"]);
                if (type == null) { Debug.LogError("Prefab '" + go.name + "': unknown component type " + c["type"]); continue; }
                var comp = go.AddComponentInternal(type, false);
                if (c["fields"] is JObject) fill.Add(new KeyValuePair<object, JObject>(comp, (JObject)c["fields"]));
            }
            foreach (JObject child in (JArray)json["children"] ?? new JArray()) Build(child, go.transform, fill);
            return go;
        }

        internal static Type FindType(string name)
        {
            Type t;
            if (name == null) return null;
            if (types.TryGetValue(name, out t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
                catch (Exception) { return new Type[0]; }
            }).ToArray();
            t = all.FirstOrDefault(x => x.FullName == name)
                ?? all.Where(x => x.Name == name).OrderBy(x => typeof(Component).IsAssignableFrom(x) ? 0 : 1).FirstOrDefault();
            return types[name] = t;
        }

        static void SetFields(object target, JObject fields, GameObject root)
        {
            foreach (var p in fields.Properties())
            {
                FieldInfo f = null;
                PropertyInfo prop = null;
                for (var t = target.GetType(); f == null && prop == null && t != null; t = t.BaseType)
                {
                    f = t.GetField(p.Name, All | BindingFlags.DeclaredOnly);
                    prop = f != null ? null : t.GetProperty(p.Name, All | BindingFlags.DeclaredOnly);
                }
                if (f != null) f.SetValue(target, Convert(p.Value, f.FieldType, root));
                else if (prop != null && prop.CanWrite) prop.SetValue(target, Convert(p.Value, prop.PropertyType, root), null);
                else Debug.LogError("Prefab '" + root.name + "': no field " + p.Name + " on " + target.GetType().Name);
            }
        }

        static object Convert(JToken v, Type type, GameObject root)
        {
            if (v.Type == JTokenType.Null) return null;
            if (v.Type == JTokenType.String)
            {
                var s = (string)v;
                if (s.StartsWith("#")) return Reference(s.Length == 1 ? root.transform : root.transform.Find(s.Substring(1)), type, s, root);
                if (s.StartsWith("@")) return Asset(s.Substring(1), type, root);
                if (s.StartsWith("\\#") || s.StartsWith("\\@")) v = s.Substring(1);
                if (type.IsEnum) return Enum.Parse(type, (string)v);
            }
            var arr = v as JArray;
            if (type.IsArray)
            {
                var a = Array.CreateInstance(type.GetElementType(), arr.Count);
                for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], type.GetElementType(), root), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var e in arr) list.Add(Convert(e, type.GetGenericArguments()[0], root));
                return list;
            }
            if (arr != null && type.IsValueType)
            {
                var n = arr.Select(x => (float)x).Concat(new float[4]).ToArray();
                if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
                if (type == typeof(Color)) return new Color(n[0], n[1], n[2], arr.Count > 3 ? n[3] : 1f);
                if (type == typeof(Color32)) return new Color32((byte)n[0], (byte)n[1], (byte)n[2], arr.Count > 3 ? (byte)n[3] : (byte)255);
            }
            if (v is JObject && !type.IsValueType && !typeof(Object).IsAssignableFrom(type))
            {
                var obj = Cloner.New(type);
                SetFields(obj, (JObject)v, root);
                return obj;
            }
            return v.ToObject(type);
        }

        static object Reference(Transform t, Type type, string path, GameObject root)
        {
            if (t == null) { Debug.LogError("Prefab '" + root.name + "': no object " + path); return null; }
            if (type == typeof(GameObject)) return t.gameObject;
            if (type.IsAssignableFrom(typeof(GameObject)) && !type.IsAssignableFrom(typeof(RectTransform))) return t.gameObject;
            return t.gameObject.GetComponent(type);
        }

        static object Asset(string path, Type type, GameObject root)
        {
            var found = Resources.Load(path, type);
            // "@Sheet/folder/spriteName" names one sprite of the sheet(s) in the folder.
            if (found == null && type == typeof(Sprite))
                found = Resources.LoadAll<Sprite>(Path.GetDirectoryName(path)).FirstOrDefault(s => s.name == Path.GetFileName(path));
            if (found == null) Debug.LogError("Prefab '" + root.name + "': no asset " + path);
            return found;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is stored, with no pixel data, unlike Unity's Texture2D, which allocates
        /// pixels.
        /// </summary>
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        internal Sprite CreateSpriteAsset() { var s = Sprite.Create(this, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f)); s.name = name; return s; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored; Unity keeps it as the depth buffer's precision.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is ignored; Unity stores it on the sprite.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            // Any name yields a shader, created and cached on first use; Unity returns null for a
            // shader it cannot find.
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
    }

    // The game keeps bundle records (LoadedAssetBundle) but loads nothing through a bundle here.
    public class AssetBundle : Object { }
}
