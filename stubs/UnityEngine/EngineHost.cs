// Stand-in for the Unity engine's player loop: the host steps frames (EngineHost.Step); messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy; OnApplicationPause through
// EngineHost.Pause) found by reflection, coroutines, delayed Destroy, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Raised every frame after Update, for the other stand-ins (tweens, Rx schedulers).</summary>
        internal static event Action Tick;
        /// <summary>Raised by Reset so other stand-ins can drop their static state.</summary>
        internal static event Action Resetting;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        const float MaxFrame = 1f / 60f;

        /// <summary>Runs frames of at most 1/60 s until <paramref name="seconds"/> of game time have passed (at least one frame).</summary>
        public static void Step(float seconds = 1f / 60f)
        {
            do
            {
                // Each frame lasts at most 1/60 s of game time and follows no real clock, so
                // deltaTime never goes past 1/60 here; Unity measures deltaTime from real time,
                // capped by Time.maximumDeltaTime. Stepping 0.05 s runs three frames of 1/60 s
                // each.
                float dt = Math.Min(MaxFrame, seconds);
                Frame(dt);
                seconds -= dt;
            } while (seconds > MaxFrame * 1e-3f);
        }

        /// <summary>Destroys every object and clears the engine's static state (time, PlayerPrefs, ...).</summary>
        public static void Reset()
        {
            for (int i = 0; i < 10 && objects.Count > 0; i++)
                foreach (var go in objects.ToArray())
                    if (go.transform.m_parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            Time.Reset();
            PlayerPrefs.DeleteAll();
            Application.Reset();
            Screen.Reset();
            Resources.Reset();
            if (Resetting != null) Resetting();
        }

        static void Frame(float dt)
        {
            Time.Advance(dt);
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in list)
                {
                    mb.startQueued = false;
                    if (mb.started || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    var r = Send(mb, "Start") as IEnumerator;
                    if (r != null) StartCoroutine(mb, r);
                }
            }
            SendAll("Update");
            if (Tick != null) Tick();
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
                // A coroutine that threw also stops the ones that wait on it.
                else if (c.wait is Coroutine && ((Coroutine)c.wait).failed) c.done = c.failed = true;
                else if (Ready(c)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            SendAll("LateUpdate");
            foreach (var d in pendingDestroy.ToArray())
            {
                if (d.Value > Time.time + 1e-5f) continue;
                pendingDestroy.Remove(d);
                DestroyNow(d.Key);
            }
        }

        static void SendAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) Send(mb, message);
        }

        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            var m = Find(mb.GetType(), message, args.Length);
            if (m == null) return null;
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, mb); return null; }
        }

        static MethodInfo Find(Type type, string message, int parameters)
        {
            Dictionary<string, MethodInfo> cache;
            if (!messages.TryGetValue(type, out cache)) messages[type] = cache = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (cache.TryGetValue(message + parameters, out m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == parameters && !x.IsGenericMethodDefinition);
            return cache[message + parameters] = m;
        }

        /// <summary>Pauses or resumes the app as the device does: OnApplicationPause(paused) to every active and enabled behaviour.</summary>
        public static void Pause(bool paused)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.isActiveAndEnabled) Send(mb, "OnApplicationPause", paused);
        }

        // --- activation ---

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                ActivateComponent(c);
            }
            foreach (var child in go.transform.m_children.ToArray())
                if (go.activeInHierarchy && child.m_gameObject.m_active) Activate(child.m_gameObject);
        }

        internal static void ActivateComponent(Component c)
        {
            if (c.m_destroyed) return;
            c.EngineActivated();
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Send(mb, "Awake");
            }
            if (mb.m_enabled && !mb.onEnabled && mb.isActiveAndEnabled)
            {
                mb.onEnabled = true;
                Send(mb, "OnEnable");
                if (!mb.started && !mb.startQueued) { mb.startQueued = true; pendingStart.Add(mb); }
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Disable(c as MonoBehaviour, true);
            foreach (var child in go.transform.m_children.ToArray())
                if (child.m_gameObject.m_active) Deactivate(child.m_gameObject);
        }

        static void Disable(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb == null) return;
            if (stopCoroutines) StopCoroutines(c => c.owner == mb);
            if (!mb.onEnabled) return;
            mb.onEnabled = false;
            Send(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy) return;
            if (b.m_enabled) ActivateComponent(mb);
            else Disable(mb, false);
        }

        // --- coroutines ---

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (which(c)) c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.waitFrame) return false;
            var w = c.wait;
            if (w is WaitForSeconds) return Time.time + 1e-5f >= c.waitStart + ((WaitForSeconds)w).seconds;
            if (w is Coroutine) return ((Coroutine)w).done;
            return true;
        }

        // Runs the coroutine until its next yield; nested enumerators run inline.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { c.done = c.failed = true; Debug.LogException(e, c.owner); return; }
                if (!moved) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.wait = y;
                c.waitFrame = Time.frameCount;
                c.waitStart = Time.time;
                return;
            }
        }

        // --- destruction ---

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.Attach(null);
            }
            else if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                DestroyComponent(comp);
                comp.m_gameObject.components.Remove(comp);
            }
            else obj.m_destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) DestroyComponent(c);
            foreach (var child in go.transform.m_children.ToArray()) DestroyTree(child.m_gameObject);
            go.m_destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb, true);
                if (mb.awoken) Send(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.m_destroyed = true;
        }
    }

    public static class Time
    {
        static double t;
        public static float time { get { return (float)t; } }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            t += dt;
        }

        internal static void Reset()
        {
            t = 0;
            deltaTime = 0f;
            frameCount = 0;
        }
    }
}
