// Stand-in for the Unity engine (headless): Application, SystemInfo, Screen, QualitySettings and their enums.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        static string s_PersistentDataPath;

        // The game's own platform, so the client takes its Android paths (Google Play Games, Android receipts).
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Fixed at false in this stub even though platform answers Android; Unity gives true on
        /// Android.
        /// </summary>
        public static bool isMobilePlatform { get { return false; } }

        // The folder kept between runs: $UNITY_PERSISTENT_DATA_PATH, else ~/.local/share/racing-client; made on first use.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath != null) return s_PersistentDataPath;
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "racing-client");
                Directory.CreateDirectory(path);
                return s_PersistentDataPath = path;
            }
        }

        // The version of the program that hosts the scripts (its informational version).
        public static string version
        {
            get
            {
                Assembly host = Assembly.GetEntryAssembly() ?? typeof(Application).Assembly;
                string v = host.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? host.GetName().Version.ToString();
                // Everything from the first '+' on is cut, so an informational version of
                // 1.4.0+abc gives 1.4.0.
                int plus = v.IndexOf('+');
                return plus < 0 ? v : v.Substring(0, plus);
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                while (!c.IsNeutralCulture && !Equals(c.Parent, CultureInfo.InvariantCulture)) c = c.Parent;
                // The first word of the neutral culture's English name is parsed, so de-DE climbs
                // to de, whose name German gives SystemLanguage.German; a name with no matching
                // member, as for the invariant culture, gives Unknown.
                return Enum.TryParse(c.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// A fixed answer in this stub; Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        // No check of the build's integrity can run here.
        public static bool genuineCheckAvailable { get { return false; } }
        public static bool genuine { get { return true; } }

        public static int targetFrameRate { get; set; } = -1;

        public static bool CanStreamedLevelBeLoaded(string levelName) { return SceneManagement.SceneManager.IsInBuild(levelName); }

        /// <summary>
        /// Only logged here; Unity opens the link in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void CaptureScreenshot(string filename) { Debug.LogWarning("No screen to capture headless: " + filename + " not written"); }

        // Ends the run: OnApplicationQuit goes to the behaviours and the objects are destroyed after this frame;
        // UnityHost.QuitRequested tells the host to stop.
        public static void Quit() { UnityHost.RequestQuit(); }
    }

    public static class SystemInfo
    {
        static string s_Id;

        // Made once and kept in a file beside the PlayerPrefs, so it stays the same from run to run.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(file)) s_Id = File.ReadAllText(file).Trim();
                if (string.IsNullOrEmpty(s_Id))
                {
                    s_Id = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, s_Id);
                }
                return s_Id;
            }
        }

        public static string deviceModel { get { return ReadLine("/sys/devices/virtual/dmi/id/product_name", null) ?? "PC"; } }

        public static string processorType { get { return ReadLine("/proc/cpuinfo", "model name") ?? RuntimeInformation.ProcessArchitecture.ToString(); } }

        static string ReadLine(string file, string key)
        {
            try
            {
                foreach (string line in File.ReadLines(file))
                {
                    if (key == null) return line.Trim().Length > 0 ? line.Trim() : null;
                    if (line.StartsWith(key)) return line.Substring(line.IndexOf(':') + 1).Trim();
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return null;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size in this stub; Unity reports the actual screen or window.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        static readonly string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int s_Level = 2;

        public static string[] names { get { return (string[])s_Names.Clone(); } }

        public static int GetQualityLevel() { return s_Level; }

        public static void SetQualityLevel(int index) { s_Level = Math.Max(0, Math.Min(index, s_Names.Length - 1)); }
    }
}
