// Stand-in for UnityEngine services and plain components: Debug (console), Application, Screen,
// PlayerPrefs (in memory), Animator, StateMachineBehaviour, ParticleSystem (play state), Camera,
// Canvas, CanvasGroup, attributes and enums. No rendering, physics or sound.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Codex.Tests")]

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        /// <summary>
        /// Drops the context; Unity uses it to link the console entry to that object.
        /// </summary>
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        static void Write(LogType type, object message) { Console.WriteLine((type == LogType.Log ? "" : type + ": ") + (message ?? "Null")); }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return new System.Diagnostics.StackTrace(1, true).ToString(); }
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; }
        public static NetworkReachability internetReachability { get; internal set; }
        internal static string lastOpenedUrl;
        static Application() { Reset(); }
        internal static void Reset()
        {
            // Fixed to Android on a LAN; Unity reports the real platform and network state.
            platform = RuntimePlatform.Android;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            lastOpenedUrl = null;
        }
        /// <summary>
        /// Only records and logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { lastOpenedUrl = url; Debug.Log("OpenURL " + url); }
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
        static Screen() { Reset(); }
        /// <summary>
        /// Fixed size; Unity reports the real screen size.
        /// </summary>
        internal static void Reset() { width = 1136; height = 640; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only and lost when the process ends; Unity keeps PlayerPrefs on disk.
        /// </summary>
        static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
        public static string GetString(string key, string defaultValue = "") { string v; return prefs.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static void DeleteAll() { prefs.Clear(); }
    }

    // No clips are played here (UnityAnimationBase times its clip); the animator is only its enabled flag.
    public class Animator : Behaviour { }
    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public sealed class ParticleSystem : Component
    {
        bool played;
        public bool isPlaying { get; private set; }
        // Plays on its first activation, like a system with playOnAwake set.
        internal override void EngineActivated() { if (!played) Play(); }
        /// <summary>
        /// isPlaying stays true until Stop is called; in Unity a finished non-looping system stops
        /// by itself.
        /// </summary>
        public void Play() { isPlaying = played = true; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order) { }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
