// Stand-in for the Unity engine (Screen, Resolution, SleepTimeout, Handheld, the full-screen
// movie enums, QualitySettings, SystemInfo): a portrait phone screen of 1080 x 1920 that keeps the
// settings it is given. Vibrations and movies are only counted and remembered.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum FullScreenMovieControlMode { Hidden = 3 }
    public enum FullScreenMovieScalingMode { AspectFill = 2 }

    public static class Handheld
    {
        /// <summary>How many times Vibrate was called (nothing vibrates).</summary>
        public static int vibrateCount { get; private set; }
        /// <summary>The path of the last movie asked for (nothing is shown).</summary>
        public static string playedMovie { get; private set; }

        public static void Vibrate() { vibrateCount++; }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            playedMovie = path;
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
            return true;
        }

        internal static void Reset() { vibrateCount = 0; playedMovie = null; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SystemInfo
    {
        public static bool supportsVibration { get { return true; } }
    }
}
