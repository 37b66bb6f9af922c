// Stand-in for the Unity engine: coroutines, Time, Input, Screen, Application, Debug, PlayerPrefs, scenes and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Immediate, Update, EndOfFrame }
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal readonly IEnumerator Root;
        internal bool Finished;
        private object _wait;
        private int _yieldFrame;
        private float _yieldTime, _yieldRealTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            Root = routine;
            _stack.Push(routine);
        }

        private bool Ready(Phase phase)
        {
            if (phase == Phase.Immediate) return true;
            switch (_wait)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds w: return Time.frameCount > _yieldFrame && Time.time - _yieldTime >= w.Seconds;
                case WaitForSecondsRealtime w: return Time.frameCount > _yieldFrame && Time.unscaledTime - _yieldRealTime >= w.waitTime;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.Finished;
                case AsyncOperation a: return a.isDone;
                default: return phase == Phase.Update && Time.frameCount > _yieldFrame;
            }
        }

        internal void Step(Phase phase)
        {
            if (Finished || !Ready(phase)) return;
            while (true)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (Finished) return;
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { _stack.Push(nested); continue; }
                _wait = y;
                _yieldFrame = Time.frameCount;
                _yieldTime = Time.time;
                _yieldRealTime = Time.unscaledTime;
                if (y is CustomYieldInstruction c && !c.keepWaiting && phase != Phase.Immediate) continue;
                return;
            }
        }

        private void Finish()
        {
            Finished = true;
            _owner.Coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        /// <summary>
        /// Always true in this stub, unlike Unity, where it turns false once waitTime real seconds
        /// have passed. Inside a coroutine, the runner's own unscaled-time check ends the wait.
        /// Polled directly, it never ends.
        /// </summary>
        public override bool keepWaiting => true;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; progress = 1f; completed?.Invoke(this); }
    }

    public static class Time
    {
        /// <summary>
        /// Each frame advances by this fixed sixtieth of a second, unlike Unity, where deltaTime is
        /// the measured length of the last frame; at timeScale 0.5, time grows by about 0.0083 a
        /// frame while unscaledTime grows by about 0.0167.
        /// </summary>
        public const float FrameDelta = 1f / 60f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Gives deltaTime unchanged, unlike Unity, which smooths it over recent frames; with the
        /// fixed step the two give the same value anyway.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;

        internal static void Reset() { frameCount = 0; time = unscaledTime = deltaTime = unscaledDeltaTime = 0f; timeScale = 1f; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameDelta;
            deltaTime = FrameDelta * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();
        private static Vector3 _mouse = new Vector3(960f, 540f, 0f);
        private static Vector2 _mouseDelta, _scroll;
        public static Vector3 mousePosition => _mouse;
        public static Vector2 mouseScrollDelta => _scroll;
        public static string inputString { get; private set; } = "";

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>
        /// Horizontal and Vertical jump straight to -1, 0 or 1 here, unlike Unity's default axes,
        /// which ramp toward those values through their sensitivity and gravity; an axis name not
        /// listed gives 0 instead of the error Unity raises.
        /// </summary>
        public static float GetAxis(string axis)
        {
            switch (axis)
            {
                case "Mouse X": return _mouseDelta.x * 0.1f;
                case "Mouse Y": return _mouseDelta.y * 0.1f;
                case "Mouse ScrollWheel": return _scroll.y * 0.1f;
                case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
                default: return 0f;
            }
        }

        internal static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && Held.Add(key)) Down.Add(key);
            else if (!pressed && Held.Remove(key)) Up.Add(key);
        }
        internal static void MoveMouse(Vector2 to)
        {
            _mouseDelta += to - (Vector2)_mouse;
            _mouse = to;
        }
        internal static void Scroll(float delta) => _scroll += new Vector2(0f, delta);
        internal static void AddText(string text) => inputString += text;
        internal static void EndFrame()
        {
            Down.Clear();
            Up.Clear();
            _mouseDelta = Vector2.zero;
            _scroll = Vector2.zero;
            inputString = "";
        }
        internal static void Reset()
        {
            EndFrame();
            Held.Clear();
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static float dpi { get; internal set; } = 96f;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum SystemLanguage { Chinese = 6, English = 10, Russian = 30, Unknown = 42 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        public static bool isPlaying => true;
        public static bool isFocused { get; internal set; } = true;
        /// <summary>
        /// A fixed string, unlike Unity, which returns the version set in the project's player
        /// settings.
        /// </summary>
        public static string version => "1.0";
        /// <summary>
        /// Unity builds this folder from the company and product names. Here it comes from
        /// EVVAVO_DATA_PATH, or else from a folder under the user's local application data, and it
        /// is created on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("EVVAVO_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evvavo");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only prints the address to the player output, unlike Unity, which opens it in the system
        /// browser.
        /// </summary>
        public static void OpenURL(string url) => Player.Out.WriteLine("[open url] " + url);

        public static void Quit() => Quit(0);
        /// <summary>
        /// Unlike Unity, the process is not ended: once no wantsToQuit handler refuses, the quit
        /// messages are sent and HasQuit is set, and the host has to act on that flag.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Any(f => !f())) return;
            quitting?.Invoke();
            foreach (MonoBehaviour mb in Player.Behaviours()) mb.Message("OnApplicationQuit");
            Player.HasQuit = true;
        }

        internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
        internal static void Focus(bool focus)
        {
            isFocused = focus;
            foreach (MonoBehaviour mb in Player.Behaviours()) mb.Message("OnApplicationFocus", focus);
        }
    }

    public static class Debug
    {
        /// <summary>With EVVAVO_TRACE set, errors are printed with their stack trace.</summary>
        private static readonly bool Trace = Environment.GetEnvironmentVariable("EVVAVO_TRACE") != null;
        private static void Write(LogType type, object message, string stack = "")
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : "Error: ";
            Player.Out.WriteLine(prefix + text + (Trace && stack.Length > 0 ? "\n" + stack : ""));
            Application.Log(text, stack, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity keeps prefs in a platform store and writes them to disk on quit or on Save. Here
        /// they live in a JSON file in persistentDataPath, which is rewritten on every Set call.
        /// </summary>
        private static Dictionary<string, object> _values;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        private static Dictionary<string, object> Values
            => _values ??= File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = (double)value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && (v is double || v is long) ? Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        internal static void Reload() => _values = null;
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1, AfterAssembliesLoaded = 2, BeforeSplashScreen = 3, SubsystemRegistration = 4 }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DefaultExecutionOrder : Attribute { public int order { get; } public DefaultExecutionOrder(int order) { this.order = order; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name, int handle) { this.name = name; this.handle = handle; }
        public string name { get; }
        public int handle { get; }
        /// <summary>No scene is in a build list here: each is built by the host from code, as a scene loaded from a bundle.</summary>
        public int buildIndex => -1;
        public bool isLoaded => handle != 0;
        /// <summary>
        /// Unity returns the root objects of this scene only. Here every root not marked
        /// DontDestroy is returned, whichever Scene value is asked.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Transform.Roots.Select(t => t.gameObject).Where(g => !g.DontDestroy).ToArray();
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private static Scene _active;
        private static int _handles;
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        /// <summary>
        /// Unity finishes this load in the next frame and reports a scene name it does not know as
        /// an error. Here the old roots are destroyed and the new scene is built within the call,
        /// and a name with no builder still gives a new, empty active scene and raises sceneLoaded.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode)
        {
            Scene old = _active;
            if (mode == LoadSceneMode.Single && old.isLoaded)
            {
                foreach (GameObject go in old.GetRootGameObjects()) Object.DestroyNow(go);
                sceneUnloaded?.Invoke(old);
            }
            var scene = new Scene(name, ++_handles);
            _active = scene;
            if (Builders.TryGetValue(name, out Action build)) build();
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
