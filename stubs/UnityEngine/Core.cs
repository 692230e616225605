// Stand-in for Unity's Time, Debug, Application, SystemInfo, Screen and script attributes: own code.
// Time is a fixed step of 1/60 s per frame, driven by StandIn.Player; no wall clock in the loop.
using System;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        private static float s_time, s_unscaledTime, s_fixedTime, s_deltaTime, s_unscaledDeltaTime;
        private static int s_frameCount;
        internal static float s_levelLoadTime;
        private static bool s_inFixed;

        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// fixedDeltaTime starts at one frame of the fixed player step here, where Unity's default
        /// is 0.02 s, so each frame in this stub makes exactly one fixed step.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = Player.FrameTime;
        /// <summary>
        /// maximumDeltaTime is only stored: nothing in this stub caps deltaTime with it, unlike
        /// Unity, which clamps a long frame to this value.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static float time { get { return s_inFixed ? s_fixedTime : s_time; } }
        public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_deltaTime; } }
        public static float unscaledTime { get { return s_unscaledTime; } }
        public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
        /// <summary>
        /// realtimeSinceStartup is the same frame-stepped value as unscaledTime, so it does not
        /// change within a frame, unlike Unity, which reads a real clock on each call.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_unscaledTime; } }
        public static float fixedTime { get { return s_fixedTime; } }
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        /// <summary>
        /// smoothDeltaTime returns the raw scaled step with no smoothing, unlike Unity, which
        /// averages it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return s_deltaTime; } }
        public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
        public static int frameCount { get { return s_frameCount; } }

        internal static void ResetClock()
        {
            s_time = s_unscaledTime = s_fixedTime = s_deltaTime = s_unscaledDeltaTime = 0;
            s_frameCount = 0;
            s_levelLoadTime = 0;
            timeScale = 1f;
            fixedDeltaTime = Player.FrameTime;
        }

        internal static void BeginFrame()
        {
            s_frameCount++;
            s_unscaledDeltaTime = Player.FrameTime;
            s_unscaledTime += s_unscaledDeltaTime;
            s_deltaTime = Player.FrameTime * timeScale;
            s_time += s_deltaTime;
        }

        /// <summary>True while a fixed step is due; time inside it reads the fixed clock.</summary>
        internal static bool NextFixedStep()
        {
            if (s_fixedTime + fixedDeltaTime <= s_time + 1e-5f && fixedDeltaTime > 0)
            {
                s_fixedTime += fixedDeltaTime;
                s_inFixed = true;
                return true;
            }
            s_inFixed = false;
            return false;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>Set by the host or a test to see the log; by default it goes to standard error.</summary>
        public static Action<LogType, string> Sink = (type, text) => Console.Error.WriteLine("[" + type + "] " + text);

        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Sink(LogType.Log, Convert.ToString(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Sink(LogType.Warning, Convert.ToString(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Sink(LogType.Error, Convert.ToString(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Sink(LogType.Exception, e.ToString()); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        /// <summary>
        /// A failed Assert is logged as LogType.Error in this stub, while Unity logs it as
        /// LogType.Assert.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        /// <summary>
        /// Break does nothing here, unlike Unity, which pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        internal static string s_dataPath = "Assets";
        internal static string s_persistentDataPath = "persistent";

        public static string dataPath { get { return s_dataPath; } }
        public static string streamingAssetsPath { get { return s_dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath { get { return s_persistentDataPath; } }
        public static string temporaryCachePath { get { return s_persistentDataPath + "/cache"; } }
        /// <summary>
        /// platform, version, product name, language and reachability are fixed values in this
        /// stub, where Unity reads them from the build and the device.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string version { get { return "1.0"; } }
        public static string productName { get { return "Game"; } }
        public static string identifier { get { return "com.game"; } }
        public static bool isPlaying { get; internal set; }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.ChineseSimplified; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>Quits the player: every script hears OnApplicationQuit and the loop stops.</summary>
        public static void Quit() { Player.Quit(); }

        /// <summary>
        /// OpenURL only writes the address to the log and opens nothing, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "standin-device"; } }
        public static string deviceModel { get { return "StandIn"; } }
        public static string deviceName { get { return "StandIn"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return 4096; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get { return 160f; } }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
        public RequireComponent(Type t, Type t2, Type t3) { m_Type0 = t; m_Type1 = t2; m_Type2 = t3; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine
{
    /// <summary>Stand-in for Unity's ColorUtility: HTML colour strings ("#RRGGBB", "#RRGGBBAA", names).</summary>
    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(1, 1, 1, 1);
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (!htmlString.StartsWith("#"))
            {
                // Only these eight colour names are known in this stub, and any other name returns
                // false, while Unity accepts more names.
                switch (htmlString.ToLowerInvariant())
                {
                    case "red": color = Color.red; return true;
                    case "green": color = Color.green; return true;
                    case "blue": color = Color.blue; return true;
                    case "white": color = Color.white; return true;
                    case "black": color = Color.black; return true;
                    case "yellow": color = Color.yellow; return true;
                    case "grey": case "gray": color = Color.gray; return true;
                    case "clear": color = Color.clear; return true;
                }
                return false;
            }
            string h = htmlString.Substring(1);
            if (h.Length == 3 || h.Length == 4)
            {
                System.Text.StringBuilder b = new System.Text.StringBuilder();
                foreach (char c in h) b.Append(c).Append(c);
                h = b.ToString();
            }
            if (h.Length != 6 && h.Length != 8) return false;
            uint v;
            if (!uint.TryParse(h, System.Globalization.NumberStyles.HexNumber, null, out v)) return false;
            if (h.Length == 6) v = (v << 8) | 0xFF;
            color = new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }

        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
        }
    }
}
