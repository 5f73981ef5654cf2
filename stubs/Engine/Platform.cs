// Stands in for Unity's platform services: Application (paths set by the host, OpenURL prints),
// PlayerPrefs (a file under persistentDataPath), Input (set by the host for the next frame),
// Screen, Handheld, GUI and Gizmos (print what they are asked to draw), WWW/WWWForm (real HTTP)
// and SceneManager (scene files Scenes/<name>.xml next to the program).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 42 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>Set by the host or a test (Unity makes it; here it is a setting).</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static string dataPath => AppContext.BaseDirectory;
        public static string temporaryCachePath => Path.GetTempPath();
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        public static string version => "1.0";
        public static string bundleIdentifier => "com.example.game";
        public static string identifier => bundleIdentifier;
        public static string productName => "Game";
        public static string unityVersion => "5.3.4f1";
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) => EngineHost.Print("[url] " + url);
        public static void Quit() { EngineHost.quitRequested = true; EngineHost.Print("[quit]"); }
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
    }

    /// <summary>Keys kept in PlayerPrefs.xml under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.xml");

        static Dictionary<string, string> Data
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (var e in XDocument.Load(FilePath).Root.Elements("pref"))
                            values[(string)e.Attribute("key")] = e.Value;
                }
                return values;
            }
        }
        internal static void Forget() { loadedFrom = null; }

        public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string def) => Data.TryGetValue(key, out var v) ? v : def;
        public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int def) => Data.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : def;
        public static void SetFloat(string key, float value) => SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float def) => Data.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : def;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            new XDocument(new XElement("PlayerPrefs", Data.Select(kv => new XElement("pref", new XAttribute("key", kv.Key), kv.Value))))
                .Save(FilePath);
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    /// <summary>What the host sets for the next frame: keys pressed, tilt, pointer.</summary>
    public static class Input
    {
        internal static readonly HashSet<string> keysDown = new HashSet<string>();
        internal static readonly HashSet<string> keysHeld = new HashSet<string>();
        internal static readonly HashSet<int> buttonsDown = new HashSet<int>();
        internal static readonly HashSet<int> buttonsHeld = new HashSet<int>();
        internal static readonly HashSet<int> buttonsUp = new HashSet<int>();

        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
        public static Vector3 mousePosition { get; set; }
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int i) => throw new ArgumentOutOfRangeException(nameof(i), "no touches");
        public static bool multiTouchEnabled { get; set; }
        public static DeviceOrientation deviceOrientation => DeviceOrientation.Portrait;
        public static bool anyKeyDown => keysDown.Count > 0 || buttonsDown.Count > 0;
        public static bool anyKey => keysHeld.Count > 0 || buttonsHeld.Count > 0;
        public static Gyroscope gyro { get; } = new Gyroscope();

        internal static string KeyName(KeyCode k) => k == KeyCode.Space ? "space" : k == KeyCode.Escape ? "escape" : k == KeyCode.Return ? "return" : k.ToString().ToLowerInvariant();
        public static bool GetKeyDown(string name) => keysDown.Contains(name.ToLowerInvariant());
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(KeyName(key));
        public static bool GetKey(string name) => keysHeld.Contains(name.ToLowerInvariant()) || GetKeyDown(name);
        public static bool GetKey(KeyCode key) => GetKey(KeyName(key));
        public static bool GetKeyUp(string name) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButtonDown(int b) => buttonsDown.Contains(b);
        public static bool GetMouseButton(int b) => buttonsHeld.Contains(b) || buttonsDown.Contains(b);
        public static bool GetMouseButtonUp(int b) => buttonsUp.Contains(b);
        public static float GetAxis(string axis) => 0;
        public static bool GetButtonDown(string b) => false;

        /// <summary>Host: a key pressed in the next frame ("space", "escape", "a", …).</summary>
        public static void PressKey(string name) => keysDown.Add(name.ToLowerInvariant());
        internal static void EndFrame() { keysDown.Clear(); buttonsDown.Clear(); buttonsUp.Clear(); }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude => Quaternion.identity;
        public Vector3 gravity => Input.acceleration;
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
        public static float dpi => 326;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Handheld
    {
        public static void Vibrate() => EngineHost.Print("[vibrate]");
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "0000-device";
        public static string deviceModel => "Stand-in";
        public static string operatingSystem => "Android OS 6.0";
        public static string deviceName => "Stand-in";
    }

    public class GUIStyle
    {
        public int fontSize;
        public Color normalTextColor;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
    }
    public class GUIContent
    {
        public string text;
        public GUIContent(string t) { text = t; }
    }
    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), textArea = new GUIStyle();
    }

    /// <summary>Draws nothing: prints what it is asked to draw.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static GUISkin skin { get; set; } = new GUISkin();
        static string R(Rect r) => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2},{3})", r.x, r.y, r.width, r.height);
        public static void Label(Rect r, string text) => EngineHost.Print("[GUI] Label " + R(r) + " " + text);
        public static void Label(Rect r, string text, GUIStyle s) => Label(r, text);
        public static void Box(Rect r, string text) => EngineHost.Print("[GUI] Box " + R(r) + " " + text);
        public static void Box(Rect r, string text, GUIStyle s) => Box(r, text);
        public static bool Button(Rect r, string text) { EngineHost.Print("[GUI] Button " + R(r) + " " + text); return false; }
        public static bool Button(Rect r, string text, GUIStyle s) => Button(r, text);
        public static string TextArea(Rect r, string text) { EngineHost.Print("[GUI] TextArea " + R(r) + " " + text); return text; }
        public static string TextArea(Rect r, string text, GUIStyle s) => TextArea(r, text);
        public static string TextField(Rect r, string text) { EngineHost.Print("[GUI] TextField " + R(r) + " " + text); return text; }
        public static void DrawTexture(Rect r, Texture t) => EngineHost.Print("[GUI] DrawTexture " + R(r) + " " + (t == null ? "" : t.name));
    }

    public static class GUILayout
    {
        public static void Label(string text, params object[] options) => EngineHost.Print("[GUI] Label " + text);
        public static bool Button(string text, params object[] options) { EngineHost.Print("[GUI] Button " + text); return false; }
    }

    /// <summary>Draws nothing: prints what it is asked to draw.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) => EngineHost.Print("[Gizmos] Sphere " + center + " r " + radius.ToString(CultureInfo.InvariantCulture) + " " + color);
        public static void DrawWireSphere(Vector3 center, float radius) => EngineHost.Print("[Gizmos] WireSphere " + center + " r " + radius.ToString(CultureInfo.InvariantCulture) + " " + color);
        public static void DrawLine(Vector3 a, Vector3 b) => EngineHost.Print("[Gizmos] Line " + a + " " + b + " " + color);
        public static void DrawCube(Vector3 center, Vector3 size) => EngineHost.Print("[Gizmos] Cube " + center + " " + size + " " + color);
        public static void DrawWireCube(Vector3 center, Vector3 size) => EngineHost.Print("[Gizmos] WireCube " + center + " " + size + " " + color);
    }

    /// <summary>Form fields for a WWW POST (application/x-www-form-urlencoded).</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        public Dictionary<string, string> headers => new Dictionary<string, string>();
        public byte[] data => new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result;
    }

    /// <summary>
    /// A real HTTP request (GET, or POST with a WWWForm) through HttpClient; a path or file:// URL
    /// reads the file. Reading any result waits for the answer, so it is done once it is in.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly Task<(byte[] body, string error, Dictionary<string, string> headers)> task;
        public string url { get; }

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Fetch(url, form);
        }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Send(url, postData == null ? null : new ByteArrayContent(postData));
        }

        static Task<(byte[], string, Dictionary<string, string>)> Fetch(string url, WWWForm form)
        {
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                return Task.FromResult(File.Exists(path)
                    ? (File.ReadAllBytes(path), (string)null, new Dictionary<string, string>())
                    : (new byte[0], "Couldn't open file " + path, new Dictionary<string, string>()));
            }
            return Send(url, form == null ? null : new FormUrlEncodedContent(form.fields));
        }

        static async Task<(byte[], string, Dictionary<string, string>)> Send(string url, HttpContent content)
        {
            try
            {
                using var resp = content == null ? await http.GetAsync(url).ConfigureAwait(false) : await http.PostAsync(url, content).ConfigureAwait(false);
                var body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var headers = resp.Headers.Concat(resp.Content.Headers).ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(",", h.Value));
                string err = resp.IsSuccessStatusCode ? null : (int)resp.StatusCode + " " + resp.ReasonPhrase;
                return (body, err, headers);
            }
            catch (Exception e)
            {
                return (new byte[0], e.GetBaseException().Message, new Dictionary<string, string>());
            }
        }

        (byte[] body, string error, Dictionary<string, string> headers) Result
        {
            get
            {
                if (!task.Wait(TimeSpan.FromSeconds(20))) return (new byte[0], "timeout", new Dictionary<string, string>());
                return task.Result;
            }
        }

        public bool isDone { get { _ = Result; return true; } }
        public string error => Result.error;
        public byte[] bytes => Result.body;
        public string text => System.Text.Encoding.UTF8.GetString(Result.body);
        public Dictionary<string, string> responseHeaders => Result.headers;
        public float progress => isDone ? 1 : 0;
        public Texture2D texture => new Texture2D(1, 1);
        public void Dispose() { }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace("+", " "));
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name, int index) { this.name = name; buildIndex = index; }
        public string name { get; }
        public int buildIndex { get; }
        public bool isLoaded => true;
        public bool IsValid() => name != null;
        public GameObject[] GetRootGameObjects() => EngineHost.Roots().Where(g => !g.keepOnLoad).ToArray();
    }

    /// <summary>LoadScene destroys every root not kept by DontDestroyOnLoad and builds Scenes/&lt;name&gt;.xml, at the end of the frame.</summary>
    public static class SceneManager
    {
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => 2;
        public static Scene GetActiveScene() => new Scene(EngineHost.activeScene, 0);
        public static void LoadScene(string sceneName) => EngineHost.RequestSceneLoad(sceneName);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.RequestSceneLoad(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) { EngineHost.RequestSceneLoad(sceneName); return new AsyncOperation(); }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
        public float progress => 1;
        public bool allowSceneActivation { get; set; } = true;
    }
}
