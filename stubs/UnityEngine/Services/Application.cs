// Stand-in for UnityEngine's Application, PlayerPrefs, Screen, SystemInfo, QualitySettings and RenderSettings (engine not available).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        WindowsEditor,
        OSXWebPlayer,
        WindowsWebPlayer,
        IPhonePlayer,
        Android,
    }

    public enum SystemLanguage
    {
        Chinese,
        ChineseSimplified,
        ChineseTraditional,
        English,
        Unknown,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    // All paths lie in one folder: UNITY_APP_DIR, else <temp>/unity_app_<pid>; never the repo.
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;

        static Application()
        {
            Debug.LogReceived += (condition, stack_trace, type) =>
            {
                LogCallback callback = logMessageReceived;
                if (callback != null)
                {
                    callback(condition, stack_trace, type);
                }
            };
        }

        static string AppDir(string sub)
        {
            string root = Environment.GetEnvironmentVariable("UNITY_APP_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "unity_app_" + Environment.ProcessId);
            }
            string dir = Path.Combine(root, sub);
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string persistentDataPath { get { return AppDir("persistent"); } }
        public static string temporaryCachePath { get { return AppDir("cache"); } }
        public static string dataPath { get { return AppDir("data"); } }
        public static string streamingAssetsPath { get { return AppDir(Path.Combine("data", "StreamingAssets")); } }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;  // the client's platform (its assets are AssetBundles/Android)
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static string version { get { return "1.0.0"; } }
        public static string identifier { get { return "com.example.game"; } }
        public static string bundleIdentifier { get { return identifier; } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return "Studio"; } }
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        // The URL of the last OpenURL call (no browser is opened).
        public static string lastOpenedURL { get; private set; }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
        }

        public static void Quit()
        {
            PlayerLoop.Quit();
        }

        /// <summary>
        /// Does nothing and writes no file, whereas Unity saves a PNG screenshot under the given
        /// name.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
        }
    }

    // Kept as a JSON file in persistentDataPath, written at every change.
    public static class PlayerPrefs
    {
        static readonly object s_lock = new object();
        static Dictionary<string, string> s_values;
        static string s_file;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                // A changed persistentDataPath, such as a new UNITY_APP_DIR, makes the next access
                // load the file in that folder and drop the values held from the old one; Unity
                // keeps one store per application.
                if (s_values == null || s_file != file)
                {
                    s_file = file;
                    s_values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return s_values;
            }
        }

        // Values are stored as "<kind>:<text>" with kind i, f or s.
        static string Get(string key, char kind)
        {
            lock (s_lock)
            {
                string v;
                return Values.TryGetValue(key, out v) && v[0] == kind ? v.Substring(2) : null;
            }
        }

        static void Set(string key, char kind, string value)
        {
            lock (s_lock)
            {
                Values[key] = kind + ":" + value;
                Save();
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString());
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value);
        }

        public static bool HasKey(string key)
        {
            lock (s_lock)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_lock)
            {
                Values.Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (s_lock)
            {
                Values.Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (s_lock)
            {
                string json = JsonSerializer.Serialize(Values);
                File.WriteAllText(s_file, json);
            }
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation
    {
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation,
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 160f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static Resolution currentResolution
        {
            // refreshRate is always 60 here, while Unity reports the display's actual rate.
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
            set { width = value.width; height = value.height; }
        }

        /// <summary>
        /// Only stores the three values; no window or display changes, unlike Unity.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    // Plain values of a mid-range machine; the test may set them.
    public static class SystemInfo
    {
        /// <summary>
        /// Unity reports an ID from the device; here it is the lowercase 40-digit hex SHA-1 of
        /// "machine/user", so it stays the same for one account on one machine.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        public static string deviceModel { get; set; } = "PC";
        public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
        public static int processorCount { get; set; } = Environment.ProcessorCount;
        public static int processorFrequency { get; set; } = 2000;
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
    }

    public enum AnisotropicFiltering
    {
        Disable,
        Enable,
        ForceEnable,
    }

    public static class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering { get; set; }

        /// <summary>
        /// Does nothing and anisotropicFiltering is not changed, whereas Unity switches to the
        /// given quality level and applies its settings.
        /// </summary>
        public static void SetQualityLevel(int index)
        {
        }
    }

    public enum FogMode
    {
        Linear,
        Exponential,
        ExponentialSquared,
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; } = 0f;
        public static float fogEndDistance { get; set; } = 300f;
    }
}
