// Stand-in for UnityEngine.GameObject: active flags, components found and added by type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject constructing;
        internal readonly List<Component> components = new List<Component>();
        internal bool m_active = true;
        // Root of a prefab asset: kept out of the scene, never active, never updated.
        internal bool template;
        readonly Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineHost.objects.Add(this);
            // Every object gets a RectTransform here, where Unity gives a new GameObject a plain
            // Transform unless a RectTransform is asked for.
            m_transform = (Transform)AddComponentInternal(typeof(RectTransform), false);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_active || t.m_gameObject.template || t.m_gameObject.m_destroyed) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_active == value || m_destroyed) return;
            bool was = activeInHierarchy;
            m_active = value;
            EngineHost.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return AddComponentInternal(type, true); }

        internal Component AddComponentInternal(Type type, bool live)
        {
            if (typeof(Transform).IsAssignableFrom(type) && m_transform != null) return m_transform;
            if (live)
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var prev = constructing;
            constructing = this;
            Component c;
            try { c = (Component)Cloner.New(type); }
            finally { constructing = prev; }
            c.m_gameObject = this;
            components.Add(c);
            if (live && activeInHierarchy) EngineHost.ActivateComponent(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return InChildren(typeof(T), includeInactive).Cast<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return InChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in GetComponents(type)) yield return c;
            foreach (var child in m_transform.m_children.ToArray())
                foreach (var c in child.m_gameObject.InChildren(type, includeInactive)) yield return c;
        }
    }
}
