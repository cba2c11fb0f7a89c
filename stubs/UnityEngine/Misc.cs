// Stand-in for the Unity engine: Debug (to the console), Application, Screen (1080 x 1920),
// ScriptableObject, ScreenCapture, Handheld, Random, UnityException,
// and the UnityEngine.SceneManagement / UnityEngine.Rendering names the game imports.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Debug passes each message to Application's log events and then to the console. Application,
    /// Handheld and ScreenCapture only record calls in static state that a host can read.
    /// ScriptableObject.CreateInstance registers the object with EngineLoop before sending Awake
    /// and then OnEnable.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public static class Debug
    {
        /// <summary>Host switch: when false, Log / LogWarning are not printed (errors and exceptions still are).</summary>
        public static bool printLogs = true;

        /// <summary>
        /// The context argument is ignored here, whereas Unity uses it to highlight the object in
        /// the Editor.
        /// </summary>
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
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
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
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxEditor = 16
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        internal static void RaiseLog(string text, LogType type)
        {
            // The stack trace argument is always an empty string here, unlike Unity, which passes
            // the message's stack trace.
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
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "spinnygun");
        public static string dataPath => AppContext.BaseDirectory;

        public static void Quit() => Quit(0);
        /// <summary>
        /// Only prints, sets hasQuit and raises quitting, and exitCode is ignored, so the process
        /// keeps running, unlike Unity, which closes the player.
        /// </summary>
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
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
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
    }

    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        static int s_Seed = Environment.TickCount, s_Calls;

        /// <summary>
        /// Values come from System.Random, so a given seed does not reproduce the sequence Unity
        /// gives for that seed.
        /// </summary>
        public static void InitState(int seed) { s_Seed = seed; s_Calls = 0; s_Rng = new System.Random(seed); }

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
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }
}

namespace UnityEngine.Rendering
{
    /// <summary>SortingGroup: keeps its sorting values.</summary>
    public sealed class SortingGroup : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
    }
}
