// Stand-in for Unity's player services: Debug (to the player's log), Application, Screen (a
// 1080x1920 portrait screen), PlayerPrefs (kept in persistentDataPath/PlayerPrefs.json), JsonUtility
// (Unity's field rules, parsing handed on to System.Text.Json) and the scene manager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>A development build when GAME_DEBUG_BUILD=1; a release build otherwise.</summary>
        public static bool isDebugBuild => Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD") == "1";
        public static void Log(object message) => Write(message);
        public static void Log(object message, Object context) => Write(message);
        public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args));
        public static void LogWarning(object message) => Write("warning: " + message);
        public static void LogWarning(object message, Object context) => Write("warning: " + message);
        public static void LogError(object message) => Write("error: " + message);
        public static void LogError(object message, Object context) => Write("error: " + message);
        public static void LogErrorFormat(string format, params object[] args) => Write("error: " + string.Format(format, args));
        public static void LogException(Exception e) => Write("exception: " + e);
        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float duration = 0) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c = default, float duration = 0) { }
        /// <summary>
        /// Nothing reaches a console: each message is added to Player.Log, and the context object
        /// is dropped.
        /// </summary>
        static void Write(object message) { lock (Player.Log) Player.Log.Add(message?.ToString() ?? "Null"); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 42 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        public static string bundleIdentifier => "com.example.game";
        public static string version => "1.0.0";
        public static int targetFrameRate = 60;
        public static bool runInBackground;
        /// <summary>
        /// Fixed to Japanese, while Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "GameData");
                Directory.CreateDirectory(dir);
                return Path.GetFullPath(dir);
            }
        }
        /// <summary>
        /// Same folder as persistentDataPath, unlike Unity, which keeps a separate cache folder.
        /// </summary>
        public static string temporaryCachePath => persistentDataPath;
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Only logs the URL; Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        /// <summary>Nothing is rendered here: writes a blank screen-sized PNG under persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.Combine(persistentDataPath, filename);
            var tex = new Texture2D(Screen.width, Screen.height);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            File.WriteAllBytes(path, tex.EncodeToPNG());
            Debug.Log("CaptureScreenshot: " + path);
        }
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>()) Messages.Send(mb, "OnApplicationQuit", null, false);
            PlayerPrefs.Save();
            Player.QuitRequested = true;
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes here, while Unity reports the real display.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 480;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static int sleepTimeout;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonNode> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, JsonNode> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, JsonNode>();
                if (File.Exists(FilePath))
                    foreach (var kv in JsonNode.Parse(File.ReadAllText(FilePath)).AsObject()) values[kv.Key] = kv.Value?.DeepClone();
                return values;
            }
        }
        /// <summary>Forgets what is in memory; the next read loads the file again (a new start).</summary>
        public static void Reload() => values = null;
        /// <summary>Every key with its value, as the host's `prefs` shows them.</summary>
        public static IEnumerable<KeyValuePair<string, string>> All() => Values.OrderBy(k => k.Key, StringComparer.Ordinal).Select(k => new KeyValuePair<string, string>(k.Key, k.Value?.ToJsonString()));

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void SetInt(string key, int value) => Values[key] = JsonValue.Create(value);
        public static void SetFloat(string key, float value) => Values[key] = new JsonObject { ["float"] = value };
        public static void SetString(string key, string value) => Values[key] = JsonValue.Create(value ?? "");
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v is JsonValue j && j.TryGetValue(out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v is JsonObject o && o["float"] is JsonValue f ? f.GetValue<float>() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is JsonValue j && j.GetValueKind() == JsonValueKind.String ? j.GetValue<string>() : defaultValue;
        public static void Save()
        {
            var obj = new JsonObject();
            foreach (var kv in Values) obj[kv.Key] = kv.Value?.DeepClone();
            File.WriteAllText(FilePath, obj.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        /// <summary>
        /// isLoaded is always true and buildIndex always -1, unlike Unity, which report the scene's
        /// load state and build settings index.
        /// </summary>
        public bool isLoaded => true;
        public int buildIndex => -1;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static string activeSceneName = "";
        public static Scene GetActiveScene() => new Scene { name = activeSceneName };
        /// <summary>The load happens at the end of the frame; a later call in the same frame replaces it.</summary>
        public static void LoadScene(string sceneName) => Player.pendingScene = sceneName;
        /// <summary>
        /// The mode is ignored, so an additive load replaces the scene, unlike Unity, which keeps
        /// open scenes with Additive.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
    }
}
