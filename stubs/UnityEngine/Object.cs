// Stand-in for UnityEngine.Object: names, fake-null after Destroy, Instantiate (deep clone with
// reference remapping), Destroy / DestroyImmediate, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { var c = this as Component; return c != null && c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
            set { var c = this as Component; if (c != null && c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_destroyed); }
        public override int GetHashCode() { return id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Cloner.Clone(original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { EngineHost.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
        // There is only one scene here and it is never unloaded, so every object already survives.
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            return EngineHost.objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.Cast<Object>().Where(c => type.IsInstanceOfType(c) && c)).FirstOrDefault();
        }

        // Copy of a non-GameObject asset (material, sprite, ...).
        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            copy.m_name = m_name + "(Clone)";
            return copy;
        }
    }

    internal sealed class RefEq : IEqualityComparer<object>
    {
        public static readonly RefEq Instance = new RefEq();
        public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
        public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
    }

    // Instantiate: new instances through the constructors (field initializers run), then public and
    // [SerializeField] fields copied, references into the original hierarchy pointed at the clone.
    internal static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var comp = original as Component;
            var src = comp != null ? comp.gameObject : original as GameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<object, object>(RefEq.Instance);
            var root = CloneTree(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
            root.name = src.name + "(Clone)";
            var t = root.transform;
            if (parent != null)
            {
                t.Attach(parent);
                // Only world position and rotation carry over; Unity also keeps the world scale.
                if (worldStays) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            }
            if (root.activeInHierarchy) EngineHost.Activate(root);
            return comp != null ? (Object)map[comp] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name);
            dst.m_active = src.m_active;
            map[src] = dst;
            map[src.transform] = dst.transform;
            src.transform.CopyTo(dst.transform);
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = dst.AddComponentInternal(c.GetType(), false);
            foreach (var child in src.transform.m_children)
                CloneTree(child.gameObject, map).transform.Attach(dst.transform);
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                    if (Copied(f, src is Object)) f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
            var b = src as Behaviour;
            if (b != null) ((Behaviour)dst).m_enabled = b.m_enabled;
        }

        // Engine components keep all their state; script fields follow Unity's serialization rules.
        static bool Copied(FieldInfo f, bool component)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!(component && f.DeclaringType.Assembly == engine) && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return Serializable(f.FieldType);
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays and lists of lists pass here, while Unity's serializer skips such
            // nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // Any struct counts as serializable here; Unity serializes a custom struct only when
            // it is marked [Serializable].
            if (t.IsValueType) return true;
            return t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null reference stays null in the clone; Unity's serializer gives a field of a
            // serializable class a new default instance instead.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            var arr = v as Array;
            if (arr != null)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), map, depth), i);
                return copy;
            }
            if (v is IList)
            {
                var list = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in (IList)v) list.Add(CloneValue(e, map, depth));
                return list;
            }
            if (depth >= 7) return null;
            var obj = New(v.GetType());
            CopyFields(v, obj, map, depth + 1);
            return obj;
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t); }
        }
    }
}
