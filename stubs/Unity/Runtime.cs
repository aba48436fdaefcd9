// Stand-in of Unity's runtime services (Time, Input, Application, Screen, SystemInfo, PlayerPrefs, Debug,
// JsonUtility, Resources) for running the app's scripts off-engine. Time is simulated: each frame is 1/60 s.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        const float Frame = 1f / 60f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        internal static bool inFixedStep;
        static float delta;
        public static float deltaTime => inFixedStep ? fixedDeltaTime * timeScale : delta;
        public static float unscaledDeltaTime => Frame;
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance()
        {
            frameCount++;
            delta = Frame * timeScale;
            time += delta;
            realtimeSinceStartup += Frame;
        }
        internal static void Reset() { timeScale = 1f; time = 0; realtimeSinceStartup = 0; frameCount = 0; delta = 0; }
    }

    public static class Input
    {
        static bool held;
        static int downFrame = -1, upFrame = -1;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only the left button (0) is simulated; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && downFrame == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => button == 0 && upFrame == Time.frameCount;
        internal static void Set(bool press)
        {
            held = press;
            if (press) downFrame = Time.frameCount; else upFrame = Time.frameCount;
        }
        internal static void Reset() { held = false; downFrame = upFrame = -1; mousePosition = Vector3.zero; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string p = Path.GetFullPath(Settings.Get("STANDIN_DATA", "./data"));
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath => Path.GetFullPath(Settings.Get("STANDIN_ASSETS", "."));
        public static NetworkReachability internetReachability =>
            Settings.Get("STANDIN_OFFLINE", "") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, Landscape = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// Always 1280x720 here, unlike Unity, which reports the window's size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum BatteryStatus { Charging = 1, Discharging }

    public static class SystemInfo
    {
        static string[] Battery => Settings.Get("STANDIN_BATTERY", "1").Split(',');
        public static float batteryLevel => float.Parse(Battery[0], System.Globalization.CultureInfo.InvariantCulture);
        public static BatteryStatus batteryStatus =>
            Battery.Length > 1 && Battery[1].Trim() == "charging" ? BatteryStatus.Charging : BatteryStatus.Discharging;
    }

    /// <summary>Kept in a JSON file in persistentDataPath, read again when that path changes.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }
        internal static void Reload() => values = null;
        /// <summary>
        /// Every set writes the file at once, whereas Unity keeps changes in memory until Save or
        /// quitting.
        /// </summary>
        static void Set(string key, object v) { Values[key] = v; Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is long or int ? Convert.ToInt32(v) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Write(message?.ToString() ?? "Null", false);
        public static void LogWarning(object message) => Engine.Write("Warning: " + message, false);
        public static void LogError(object message) => Engine.Write("Error: " + message, true);
        public static void LogException(Exception exception) => Engine.Write("Exception: " + exception, true);
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings Lenient = new JsonSerializerSettings
        {
            Error = (sender, args) => args.ErrorContext.Handled = true,
        };
        /// <summary>
        /// Malformed JSON is skipped over here, whereas Unity throws an ArgumentException.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Lenient);
    }

    public static class Resources
    {
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        /// <summary>Prefabs come from the host's registry; sprites are blank placeholders named after the path (missing art).</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Engine.Prefab(path) as T;
            if (typeof(T) == typeof(Sprite))
            {
                if (!sprites.TryGetValue(path, out Sprite s))
                {
                    s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                    s.name = path;
                    sprites[path] = s;
                }
                return s as T;
            }
            return null;
        }
    }
}
