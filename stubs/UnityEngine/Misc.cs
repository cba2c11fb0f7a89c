// Stand-in for the Unity engine: Debug (to the console), Application, Screen (1080 x 1920),
// ScriptableObject, Resources, SystemInfo, ScreenCapture, Handheld, Random, UnityException,
// and the UnityEngine.SceneManagement / UnityEngine.Rendering names the game imports.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }
    public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }
    public class MissingComponentException : Exception { public MissingComponentException(string m) : base(m) { } }
    public class UnassignedReferenceException : Exception { public UnassignedReferenceException(string m) : base(m) { } }

    public static class Debug
    {
        /// <summary>Host switch: when false, Log / LogWarning are not printed (errors and exceptions still are).</summary>
        public static bool printLogs = true;

        static void Write(LogType type, object message, Object context)
        {
            string text = message is string s ? s : (message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture));
            Application.RaiseLog(text, type);
            switch (type)
            {
                case LogType.Log: if (printLogs) Console.WriteLine(text); break;
                case LogType.Warning: if (printLogs) Console.WriteLine("Warning: " + text); break;
                default: Console.Error.WriteLine((type == LogType.Exception ? "" : type + ": ") + text); break;
            }
        }

        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args), context);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args), context);
        public static void LogException(Exception exception) => Write(LogType.Exception, Describe(exception), null);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, Describe(exception), context);

        // the exception and its game frames, without the engine's reflection frames
        static string Describe(Exception e)
        {
            if (e == null) return "Null";
            var sb = new System.Text.StringBuilder(e.GetType().FullName + ": " + e.Message);
            foreach (var line in (e.StackTrace ?? "").Split('\n'))
            {
                var l = line.TrimEnd('\r');
                if (l.Contains("System.Reflection.") || l.Contains("InvokeStub_") || l.Contains("System.RuntimeMethodHandle")) break;
                if (l.Length > 0) sb.Append('\n').Append(l);
            }
            if (e.InnerException != null) sb.Append("\n ---> ").Append(Describe(e.InnerException));
            return sb.ToString();
        }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
        public static bool isDebugBuild => true;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Unknown = 42, Hungarian = 18
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        internal static void RaiseLog(string text, LogType type)
        {
            logMessageReceived?.Invoke(text, "", type);
            logMessageReceivedThreaded?.Invoke(text, "", type);
        }

        internal static bool s_IsFocused = true;

        /// <summary>Host: set by Quit().</summary>
        public static bool hasQuit { get; set; }
        /// <summary>Host: the urls given to OpenURL, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();

        internal static void ResetState()
        {
            hasQuit = false; s_IsFocused = true; openedURLs.Clear(); targetFrameRate = -1; runInBackground = false;
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying => true;
        public static bool isFocused => s_IsFocused;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.tordatra.spinnygun";
        public static string bundleIdentifier => identifier;
        public static string productName { get; set; } = "Spinny Gun";
        public static string companyName { get; set; } = "TORDATRA";
        public static string unityVersion => "2019.4.0f1";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "spinnygun");
        public static string temporaryCachePath => System.IO.Path.GetTempPath();
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            Console.WriteLine("[Application] Quit");
            hasQuit = true;
            quitting?.Invoke();
        }
        public static void OpenURL(string url)
        {
            Console.WriteLine("[Application] OpenURL " + url);
            openedURLs.Add(url);
        }
        internal static void RaiseFocus(bool focus) => focusChanged?.Invoke(focus);
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "spinnygun-device-0001";
        public static string deviceModel { get; set; } = "Stand-in Phone";
        public static string deviceName { get; set; } = "Stand-in";
        public static string operatingSystem { get; set; } = "Android OS 10 / API-29";
        public static int systemMemorySize { get; set; } = 4096;
        public static bool supportsVibration => true;
    }

    public static class Handheld
    {
        public static int vibrateCount { get; private set; }
        public static void Vibrate() { vibrateCount++; }
    }

    public static class ScreenCapture
    {
        public static readonly List<string> captured = new List<string>();
        public static void CaptureScreenshot(string filename) { captured.Add(filename); }
        public static void CaptureScreenshot(string filename, int superSize) { captured.Add(filename); }
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        internal static void Register(ScriptableObject so)
        {
            if (!EngineLoop.s_ScriptableObjects.Contains(so)) EngineLoop.s_ScriptableObjects.Add(so);
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Cloner.CreateInstance(type);
            so.m_Name = "";
            Register(so);
            EngineLoop.SendIfPresent(so, "Awake");
            EngineLoop.SendIfPresent(so, "OnEnable");
            return so;
        }
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(className);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            return null;
        }
        public void SetDirty() { }
    }

    /// <summary>Resources: the host registers objects under paths (Resources.Register); Load finds them.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Objects = new Dictionary<string, Object>();

        public static void Register(string path, Object obj) { s_Objects[path] = obj; }

        public static T Load<T>(string path) where T : Object => s_Objects.TryGetValue(path, out var o) ? o as T : null;
        public static Object Load(string path) => s_Objects.TryGetValue(path, out var o) ? o : null;
        public static Object Load(string path, Type systemTypeInstance) => s_Objects.TryGetValue(path, out var o) && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (var kv in s_Objects) if ((kv.Key == path || kv.Key.StartsWith(path.TrimEnd('/') + "/") || path.Length == 0) && kv.Value is T t) list.Add(t);
            return list.ToArray();
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>(true);
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        [Serializable]
        public struct State { public int seed; public int calls; }
        static int s_Seed = Environment.TickCount, s_Calls;

        public static void InitState(int seed) { s_Seed = seed; s_Calls = 0; s_Rng = new System.Random(seed); }
        [Obsolete] public static int seed { get => s_Seed; set => InitState(value); }
        public static State state
        {
            get => new State { seed = s_Seed, calls = s_Calls };
            set { InitState(value.seed); for (int i = 0; i < value.calls; i++) Next(); }
        }

        static double Next() { s_Calls++; return s_Rng.NextDouble(); }

        /// <summary>float: min and max inclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)Next() * (maxInclusive - minInclusive);
        }
        /// <summary>int: max exclusive (returns min when max &lt;= min... as Unity: swaps, stays in range).</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive > minInclusive)
                return minInclusive + (int)Math.Min((long)(Next() * ((long)maxExclusive - minInclusive)), (long)maxExclusive - minInclusive - 1);
            // Unity: Range(5, 2) returns values in (2, 5]
            return maxExclusive + 1 + (int)Math.Min((long)(Next() * ((long)minInclusive - maxExclusive)), (long)minInclusive - maxExclusive - 1);
        }
        public static float value => (float)Next();
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = Math.Sqrt(Next()), a = Next() * 2 * Math.PI;
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3((float)Next() * 2 - 1, (float)Next() * 2 - 1, (float)Next() * 2 - 1); while (v.sqrMagnitude > 1f);
                return v;
            }
        }
        public static Vector3 onUnitSphere => insideUnitSphere.normalized;
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
        public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Handle;
        public string name => "Main";
        public int buildIndex => 0;
        public bool isLoaded => true;
        public bool IsValid() => true;
        public string path => "Assets/Scenes/Main.unity";
        public int rootCount => UnityEngine.EngineLoop.SceneRoots().Length;
        public GameObject[] GetRootGameObjects() => UnityEngine.EngineLoop.SceneRoots();
        public override bool Equals(object other) => other is Scene;
        public override int GetHashCode() => 0;
        public static bool operator ==(Scene a, Scene b) => true;
        public static bool operator !=(Scene a, Scene b) => false;
    }

    public static class SceneManager
    {
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => 1;
        public static Scene GetActiveScene() => new Scene();
        public static Scene GetSceneAt(int index) => new Scene();
        public static Scene GetSceneByName(string name) => new Scene();
        /// <summary>One scene: the host rebuilds it. Loading only records the request.</summary>
        public static string lastLoadRequest { get; private set; }
        public static void LoadScene(string sceneName) { lastLoadRequest = sceneName; Debug.Log("[SceneManager] LoadScene " + sceneName); }
        public static void LoadScene(int sceneBuildIndex) { lastLoadRequest = sceneBuildIndex.ToString(); Debug.Log("[SceneManager] LoadScene " + sceneBuildIndex); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); return new AsyncOperation(); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { LoadScene(sceneBuildIndex); return new AsyncOperation(); }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }

    /// <summary>SortingGroup: keeps its sorting values.</summary>
    public sealed class SortingGroup : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }
}
