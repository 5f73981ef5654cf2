using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the user's part for the example host and the tests: starts the game (save folder, the
/// game's server, scene "test") and runs the host's commands, one a line:
/// wait S, click PATH, tap PATH, send PATH METHOD [ARG], tilt X, key NAME, mouse X Y, show [PATH],
/// load NAME, quit. Every line the game prints (Debug.Log, sounds, URLs) and every answer of the
/// host is kept in Lines and, when an echo writer is given, written there as it comes.
/// </summary>
public class CommandRunner
{
    private readonly LineWriter output;

    /// <summary>Every line printed so far.</summary>
    public List<string> Lines => output.Lines;

    public CommandRunner(TextWriter echo = null)
    {
        output = new LineWriter(echo);
    }

    /// <summary>Starts the game's server stand-in once and points the game's Client at it (GAME_SERVER_URL).</summary>
    public static string StartServer()
    {
        string url = GameServer.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        return url;
    }

    /// <summary>
    /// Starts the game as on first launch: save data (persistentDataPath, streamingAssetsPath) in
    /// saveDir, the server running, the scene ("test") loaded and one frame run.
    /// </summary>
    public void Start(string saveDir, string scene = "test")
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Directory.CreateDirectory(saveDir);
        Application.persistentDataPath = saveDir;
        Application.streamingAssetsPath = saveDir;
        EngineHost.Output = output;
        StartServer();
        EngineHost.LoadScene(scene);
        EngineHost.RunFrame();
    }

    /// <summary>Runs the commands given (one per string or per line) and returns the lines they printed.</summary>
    public List<string> Run(params string[] commands)
    {
        int from = Lines.Count;
        foreach (var line in commands.SelectMany(c => c.Split('\n')))
            if (!Execute(line)) break;
        return Lines.Skip(from).ToList();
    }

    /// <summary>Runs one command line; false after quit.</summary>
    public bool Execute(string line)
    {
        var args = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0 || args[0].StartsWith("#")) return true;
        EngineHost.Output = output;
        try
        {
            switch (args[0])
            {
                case "quit":
                    return false;
                case "wait":
                    EngineHost.RunSeconds(float.Parse(Arg(args, 1), CultureInfo.InvariantCulture));
                    break;
                case "click":
                    Click(Rest(args, 1));
                    break;
                case "tap":
                    Tap(Rest(args, 1));
                    break;
                case "send":
                    Send(args);
                    break;
                case "tilt":
                    Input.acceleration = new Vector3(float.Parse(Arg(args, 1), CultureInfo.InvariantCulture), Input.acceleration.y, Input.acceleration.z);
                    EngineHost.RunFrame();
                    break;
                case "key":
                    Input.PressKey(Arg(args, 1));
                    EngineHost.RunFrame();
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(float.Parse(Arg(args, 1), CultureInfo.InvariantCulture), float.Parse(Arg(args, 2), CultureInfo.InvariantCulture), 0);
                    EngineHost.RunFrame();
                    break;
                case "show":
                    Show(args.Length > 1 ? string.Join(" ", args.Skip(1)) : null);
                    break;
                case "load":
                    // A fresh start on the same save folder: nothing of the scene before runs on.
                    string scene = Arg(args, 1);
                    EngineHost.Reset();
                    Start(Application.persistentDataPath, scene);
                    break;
                default:
                    Say("unknown command " + args[0] + " (wait, click, tap, send, tilt, key, mouse, show, load, quit)");
                    break;
            }
        }
        catch (Exception e)
        {
            Say("error: " + e.Message);
        }
        return true;
    }

    private void Say(string text) => output.WriteLine("host: " + text);

    private static string Arg(string[] args, int i)
    {
        if (args.Length <= i) throw new ArgumentException("missing argument");
        return args[i];
    }

    /// <summary>Paths may hold spaces ("CameraObject/Main Camera"): the rest of the line.</summary>
    private static string Rest(string[] args, int i) => args.Length > i ? string.Join(" ", args.Skip(i)) : Arg(args, i);

    private GameObject Active(string path)
    {
        var go = GameObject.Find(path);
        int slash = path.LastIndexOf('/'), hash = path.LastIndexOf('#');
        if (go == null && 0 < slash && slash < hash)
        {
            // "Parent/Name#N": the Nth active child of that name, as in a list of like-named buttons
            string name = path.Substring(slash + 1, hash - slash - 1);
            go = GameObject.Find(path.Substring(0, slash))?.transform.Cast<Transform>()
                .Where(t => t.name == name && t.gameObject.activeInHierarchy)
                .Select(t => t.gameObject).ElementAtOrDefault(int.Parse(path.Substring(hash + 1)) - 1);
        }
        if (go == null) Say("no active object " + path);
        return go;
    }

    /// <summary>A GraphicCast on the object or on its child "GraphicCast" (the game's touch catcher).</summary>
    private static IEnumerable<GraphicCast> GraphicCasts(GameObject go)
    {
        var child = go.transform.Find("GraphicCast");
        return child == null ? go.GetComponents<GraphicCast>() : go.GetComponents<GraphicCast>().Concat(child.GetComponents<GraphicCast>());
    }

    private void Click(string path)
    {
        var go = Active(path);
        if (go == null) return;
        var casts = go.GetComponents<GraphicCast>();
        var button = go.GetComponent<Button>();
        var toggle = go.GetComponent<Toggle>();
        Selectable target = (Selectable)button ?? toggle;
        if (target == null) { Say(path + " has no Button or Toggle"); return; }
        if (!target.isActiveAndEnabled || !target.interactable || (casts.Length > 0 && !casts.Any(c => c.enabled)))
        {
            Say(path + " is not clickable");
            EngineHost.RunFrame();
            return;
        }
        if (button != null) button.Press(); else toggle.Press();
        EngineHost.RunFrame();
    }

    private void Tap(string path)
    {
        var go = Active(path);
        if (go == null) return;
        var gesture = go.GetComponent<TapGesture>();
        if (gesture == null) { Say(path + " has no TapGesture"); return; }
        var colliders = go.GetComponents<Collider>();
        var casts = GraphicCasts(go).ToList();
        bool gated = colliders.Length > 0 || casts.Count > 0;
        bool hit = colliders.Any(c => c.enabled) || casts.Any(c => c.isActiveAndEnabled);
        if (!gesture.isActiveAndEnabled || (gated && !hit))
        {
            Say(path + " is not tappable");
            EngineHost.RunFrame();
            return;
        }
        var cam = Camera.main;
        Vector3 screen = cam != null ? cam.WorldToScreenPoint(go.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        gesture.Tap(new Vector2(screen.x, screen.y));
        EngineHost.RunFrame();
    }

    /// <summary>send PATH METHOD [ARG]: the path may hold spaces, so METHOD is the first word after an object path that exists.</summary>
    private void Send(string[] args)
    {
        GameObject go = null;
        int m = -1;
        for (int i = args.Length - 1; i >= 2; i--)
        {
            var candidate = GameObject.Find(string.Join(" ", args.Skip(1).Take(i - 1)));
            if (candidate != null) { go = candidate; m = i; break; }
        }
        if (go == null) { Say("no active object for: " + string.Join(" ", args.Skip(1))); return; }
        string method = args[m];
        string argText = args.Length > m + 1 ? string.Join(" ", args.Skip(m + 1)) : null;
        if (argText == null)
        {
            go.SendMessage(method);
        }
        else
        {
            // An ARG naming an object stands for that object's component of the parameter's type.
            var param = ParameterType(go, method);
            var argObject = GameObject.Find(argText);
            bool wantsObject = param != null && (typeof(Component).IsAssignableFrom(param) || param == typeof(GameObject));
            if (wantsObject && argObject == null) { Say("no active object " + argText); return; }
            go.SendMessage(method, wantsObject ? (object)argObject : argText);
        }
        EngineHost.RunFrame();
    }

    private static Type ParameterType(GameObject go, string method)
    {
        foreach (var c in go.GetComponents<MonoBehaviour>())
            for (var t = c.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                var mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 1);
                if (mi != null) return mi.GetParameters()[0].ParameterType;
            }
        return null;
    }

    /// <summary>show [PATH]: the active objects under PATH (all when none), one a line, with what they show.</summary>
    private void Show(string path)
    {
        IEnumerable<GameObject> starts;
        if (path == null) starts = EngineHost.RootObjects();
        else
        {
            var go = Active(path);
            if (go == null) return;
            starts = new[] { go };
        }
        foreach (var g in starts) ShowTree(g);
    }

    private void ShowTree(GameObject g)
    {
        if (!g.activeInHierarchy) return;
        var sb = new StringBuilder(FullPath(g));
        var text = g.GetComponent<Text>();
        if (text != null) sb.Append(" text=\"").Append(text.text.Replace("\n", "\\n")).Append('"');
        var image = g.GetComponent<Image>();
        if (image != null && image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
        if (image != null && !image.enabled) sb.Append(" image-off");
        var selectable = g.GetComponent<Selectable>();
        if (selectable != null) sb.Append(" interactable=").Append(selectable.interactable ? "true" : "false");
        var toggle = g.GetComponent<Toggle>();
        if (toggle != null) sb.Append(" isOn=").Append(toggle.isOn ? "true" : "false");
        var mesh = g.GetComponent<MeshFilter>();
        if (mesh != null && mesh.sharedMesh != null)
            sb.Append(" vertices=").Append(mesh.sharedMesh.vertices.Length).Append(" triangles=").Append(mesh.sharedMesh.triangles.Length / 3);
        output.WriteLine(sb.ToString());
        foreach (Transform child in g.transform) ShowTree(child.gameObject);
    }

    private static string FullPath(GameObject g)
    {
        var parts = new List<string>();
        for (var t = g.transform; t != null; t = t.parent) parts.Insert(0, t.name);
        return string.Join("/", parts);
    }

    /// <summary>Keeps every line written and echoes it.</summary>
    private sealed class LineWriter : TextWriter
    {
        private readonly TextWriter echo;
        private readonly StringBuilder partial = new StringBuilder();
        public readonly List<string> Lines = new List<string>();
        public LineWriter(TextWriter echo) { this.echo = echo; }
        public override Encoding Encoding => Encoding.UTF8;
        public override void Write(char value)
        {
            if (value == '\n') { Lines.Add(partial.ToString().TrimEnd('\r')); partial.Clear(); }
            else partial.Append(value);
            echo?.Write(value);
        }
        public override void WriteLine(string value)
        {
            Lines.Add(value ?? "");
            echo?.WriteLine(value);
        }
        public override void Flush() => echo?.Flush();
    }
}
