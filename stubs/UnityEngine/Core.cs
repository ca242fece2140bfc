// Stand-in for the Unity engine: Time, Debug (to the console), Random, Application and the
// platform enums.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Time moves only when the runtime calls Advance with a frame's length, so
    /// realtimeSinceStartup, unlike Unity's wall clock, stands still within a frame; Debug writes
    /// to the console and forwards each message to Application.logMessageReceived, and Application
    /// reports fixed values for a mobile player.
    /// </summary>
    public static class Time
    {
        private static float scale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Unlike Unity, fixedTime and smoothDeltaTime are just time and deltaTime: no fixed step
        /// is kept and nothing is smoothed.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        internal static float levelLoadTime;

        /// <summary>
        /// Unlike Unity, dt is not capped by maximumDeltaTime, which nothing here reads: a 1 s step
        /// adds the full 1 s, times timeScale, to time.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * scale;
            time += deltaTime;
        }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0f;
            frameCount = 0;
            scale = 1f;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// Always true here, whereas a Unity release player reports false.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }

        private static readonly object gate = new object();
        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (gate)
            {
                if (type == LogType.Log) Console.Out.WriteLine(text);
                else Console.Out.WriteLine("[" + type + "] " + text);
            }
            // The stack trace handed to listeners is always empty here, unlike Unity, which can
            // pass one.
            Application.RaiseLog(text, type);
        }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int seed { set { InitState(value); } }
        /// <summary>An int in [min, max), or min when max is not above it.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static float value { get { return (float)rng.NextDouble(); } }
        public static Vector2 insideUnitCircle
        {
            get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
        public static Vector3 insideUnitSphere { get { return new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)).normalized * value; } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }
    public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 42 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

        private static string dataPath;
        /// <summary>Where PlayerPrefs and saved files go: UNITY_PERSISTENT_DATA_PATH, else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(dataPath))
                        dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin", productName);
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            internal set { dataPath = value; }
        }
        public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string streamingAssetsPath { get { return Path.Combine(persistentDataPath, "StreamingAssets"); } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return "Company"; } }
        public static string version { get; internal set; } = "1.0.0";
        public static string identifier { get { return "com.company.game"; } }
        public static string unityVersion { get { return "2017.4.0f1"; } }
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get; internal set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>The last URL handed to the system browser; nothing is opened here.</summary>
        public static string openedURL { get; private set; }
        public static void OpenURL(string url) { openedURL = url; Debug.Log("Application.OpenURL: " + url); }
        public static bool quitRequested { get; private set; }
        /// <summary>
        /// Only records the request; unlike Unity, the program keeps running.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        internal static void ResetQuit() { quitRequested = false; }
    }
}
