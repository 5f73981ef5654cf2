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
    public static class Application
    {
        /// <summary>Set by the host or a test (Unity makes it; here it is a setting).</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static void OpenURL(string url) => EngineHost.Print("[url] " + url);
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
        public static string GetString(string key) => Data.TryGetValue(key, out var v) ? v : "";
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            new XDocument(new XElement("PlayerPrefs", Data.Select(kv => new XElement("pref", new XAttribute("key", kv.Key), kv.Value))))
                .Save(FilePath);
        }
    }

    /// <summary>What the host sets for the next frame: keys pressed, tilt, pointer.</summary>
    public static class Input
    {
        internal static readonly HashSet<string> keysDown = new HashSet<string>();
        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(string name) => keysDown.Contains(name.ToLowerInvariant());
        /// <summary>Host: a key pressed in the next frame ("space", "a", …).</summary>
        public static void PressKey(string name) => keysDown.Add(name.ToLowerInvariant());
        internal static void EndFrame() => keysDown.Clear();
    }

    public static class Screen
    {
        public static int width => 640;
        public static int height => 1136;
    }

    public static class Handheld
    {
        public static void Vibrate() => EngineHost.Print("[vibrate]");
    }

    /// <summary>Draws nothing: prints what it is asked to draw.</summary>
    public static class GUI
    {
        public static string TextArea(Rect r, string text)
        {
            EngineHost.Print(string.Format(CultureInfo.InvariantCulture, "[GUI] TextArea ({0},{1},{2},{3}) {4}", r.x, r.y, r.width, r.height, text));
            return text;
        }
    }

    /// <summary>Draws nothing: prints what it is asked to draw.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) =>
            EngineHost.Print("[Gizmos] Sphere " + center + " r " + radius.ToString(CultureInfo.InvariantCulture) + " " + color);
    }

    /// <summary>Form fields for a WWW POST (application/x-www-form-urlencoded).</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }

    /// <summary>
    /// A real HTTP request (GET, or POST with a WWWForm) through HttpClient; a path or file:// URL
    /// reads the file. Reading any result waits for the answer, so it is done once it is in.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly Task<(byte[] body, string error)> task;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            task = Fetch(url, form);
        }

        static Task<(byte[], string)> Fetch(string url, WWWForm form)
        {
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                return Task.FromResult(File.Exists(path)
                    ? (File.ReadAllBytes(path), (string)null)
                    : (new byte[0], "Couldn't open file " + path));
            }
            return Send(url, form == null ? null : new FormUrlEncodedContent(form.fields));
        }

        static async Task<(byte[], string)> Send(string url, HttpContent content)
        {
            try
            {
                using var resp = content == null ? await http.GetAsync(url).ConfigureAwait(false) : await http.PostAsync(url, content).ConfigureAwait(false);
                var body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                string err = resp.IsSuccessStatusCode ? null : (int)resp.StatusCode + " " + resp.ReasonPhrase;
                return (body, err);
            }
            catch (Exception e)
            {
                return (new byte[0], e.GetBaseException().Message);
            }
        }

        (byte[] body, string error) Result
        {
            get
            {
                if (!task.Wait(TimeSpan.FromSeconds(20))) return (new byte[0], "timeout");
                return task.Result;
            }
        }

        public bool isDone { get { _ = Result; return true; } }
        public string error => Result.error;
        public byte[] bytes => Result.body;
        public string text => System.Text.Encoding.UTF8.GetString(Result.body);
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>LoadScene destroys every root not kept by DontDestroyOnLoad and builds Scenes/&lt;name&gt;.xml, at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineHost.RequestSceneLoad(sceneName);
    }
}
