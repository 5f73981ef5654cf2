// Stands in for the Unity player loop. EngineHost is the one entry that the example host and the
// tests call:
//   EngineHost.Reset()                  destroy every object, clear the engine's statics, time 0
//   EngineHost.LoadScene("test")        build Scenes/<name>.xml now (roots not kept are destroyed)
//   EngineHost.RunFrame() / RunFrames(n) / RunSeconds(s)   run frames of fixed Time.deltaTime (1/30 s)
//   EngineHost.Output                   where printed lines go (Debug.Log, sounds, URLs); Console.Out when null
// Each frame: pending Starts, Update, animation events, coroutines, UniRx timers
// and observers, OnWillRenderObject (Camera.current = main camera) on active objects
// with a Renderer, then the destroys that are due, then a requested scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Every frame advances game time by exactly this step, unlike Unity, where Time.deltaTime
        /// follows the measured frame time, so RunSeconds(1) here always runs 30 frames.
        /// </summary>
        public const float DeltaTime = 1f / 30f;
        internal static double gameTime;
        internal static int frameCount;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(double due, Object obj)> pendingDestroys = new List<(double, Object)>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Scheduled> scheduled = new List<Scheduled>();
        static string pendingScene;

        class Scheduled { public double due; public Action action; }

        /// <summary>Where printed lines go; Console.Out when null.</summary>
        public static TextWriter Output { get; set; }
        /// <summary>The root objects of the scene and those kept across scenes, in order.</summary>
        public static GameObject[] RootObjects() => Roots().ToArray();

        internal static void Print(string line) => (Output ?? Console.Out).WriteLine(line);

        internal static void PrintException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            var lines = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            // The printed line keeps only the first stack frame outside UnityEngine, System and
            // UniRx, and the full exception goes to standard error, whereas Unity's console entry
            // carries the whole stack trace.
            var frame = lines.FirstOrDefault(l => !l.StartsWith("at UnityEngine.") && !l.StartsWith("at System.") && !l.StartsWith("at UniRx.")) ?? lines.FirstOrDefault() ?? "";
            Print("Exception: " + e.GetType().Name + ": " + e.Message + " " + frame);
            Console.Error.WriteLine(e);
        }

        /// <summary>Runs game code as Unity does: an exception is logged and the frame goes on.</summary>
        internal static void Call(Action a)
        {
            try { a(); }
            catch (Exception e) { PrintException(e); }
        }

        // ---------- public entry ----------

        /// <summary>Destroys every object (without calling scripts), clears the engine's statics and sets time to 0.</summary>
        public static void Reset()
        {
            foreach (var g in roots.ToArray()) MarkDestroyed(g);
            roots.Clear(); coroutines.Clear(); pendingDestroys.Clear(); pendingStart.Clear(); scheduled.Clear();
            pendingScene = null;
            gameTime = 0; frameCount = 0;
            Resources.cache.Clear();
            PlayerPrefs.Forget();
            Input.keysDown.Clear();
            Input.acceleration = new Vector3(0, 0, -1); Input.mousePosition = Vector3.zero;
            Camera.current = null;
            UniRx.MainThreadDispatcher.ResetAll();
        }

        static void MarkDestroyed(GameObject g)
        {
            foreach (var c in g.tr.children.ToArray()) MarkDestroyed(c.go);
            foreach (var c in g.components) c.destroyed = true;
            g.destroyed = true;
        }

        /// <summary>Loads a scene file now: destroys the roots not kept by DontDestroyOnLoad, builds Scenes/&lt;name&gt;.xml.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            string file = Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".xml");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no " + file);
                return;
            }
            ProcessDestroys(); // as in Unity, the requesting frame's destroys are done before the load
            foreach (var g in roots.ToArray()) if (!g.keepOnLoad) DestroyNow(g);
            pendingDestroys.RemoveAll(p => Object.IsNull(p.obj));
            var built = ObjectFile.LoadScene(file);
            foreach (var g in built) AddRoot(g);
            foreach (var g in built) if (g.activeInHierarchy) Activate(g);
        }

        internal static void RequestSceneLoad(string name) => pendingScene = name;

        public static void RunSeconds(float seconds) => RunFrames((int)Math.Round(seconds / DeltaTime));

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames; i++) RunFrame();
        }

        public static void RunFrame()
        {
            if (pendingScene != null) LoadScene(pendingScene);
            try
            {
                frameCount++;
                gameTime += DeltaTime;
                RunStarts();
                // This loop sends only Update: LateUpdate and FixedUpdate are not sent anywhere in
                // the frame, unlike Unity, which calls FixedUpdate on its fixed timestep and
                // LateUpdate after every Update.
                foreach (var mb in Behaviours())
                    if (mb.started && mb.isActiveAndEnabled) Message(mb, "Update");
                RunScheduled();
                RunCoroutines();
                UniRx.MainThreadDispatcher.Tick();
                Camera.current = Camera.main;
                // OnWillRenderObject goes once per frame to each active object with an enabled
                // Renderer, whether or not a camera sees it, with Camera.current set to the main
                // camera; Unity calls it once for each camera that renders the object, with
                // Camera.current set to that camera.
                foreach (var g in AllObjects())
                {
                    if (!g.activeInHierarchy) continue;
                    var r = g.GetComponent<Renderer>();
                    if (r == null || !r.enabled) continue;
                    foreach (var mb in g.GetComponents<MonoBehaviour>())
                        if (mb.isActiveAndEnabled) Message(mb, "OnWillRenderObject");
                }
                Camera.current = null;
                // Destroys that are due run only after the OnWillRenderObject pass, so an object
                // destroyed during Update still gets that message this frame; Unity completes
                // delayed destruction after the Update loop and before rendering.
                ProcessDestroys();
            }
            finally
            {
                Input.EndFrame();
            }
            if (pendingScene != null) LoadScene(pendingScene);
        }

        // ---------- registry ----------

        internal static void AddRoot(GameObject g) { if (!g.isAsset && !roots.Contains(g)) roots.Add(g); }
        internal static void RemoveRoot(GameObject g) => roots.Remove(g);
        internal static int RootIndex(GameObject g) => roots.IndexOf(g);
        internal static void SetRootIndex(GameObject g, int i)
        {
            if (!roots.Remove(g)) return;
            roots.Insert(Math.Max(0, Math.Min(i, roots.Count)), g);
        }
        internal static List<GameObject> Roots() => roots.Where(g => !g.destroyed).ToList();

        /// <summary>Every live object in the scene, depth first in hierarchy order.</summary>
        internal static List<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in roots.ToArray()) Walk(r, list);
            return list;
        }
        static void Walk(GameObject g, List<GameObject> list)
        {
            if (g.destroyed) return;
            list.Add(g);
            foreach (var c in g.tr.children.ToArray()) Walk(c.go, list);
        }
        static List<MonoBehaviour> Behaviours() =>
            AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();

        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var g in AllObjects())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                var t = g.tr;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.parentT;
                    if (t == null || t.go.name != parts[i]) { ok = false; break; }
                }
                if (ok && rooted && t.parentT != null) ok = false;
                if (ok) return g;
            }
            return null;
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static bool scannedDir;

        /// <summary>A Unity object type (component, table) by its name without namespace, across loaded assemblies.</summary>
        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out var t)) return t;
            t = Search(name);
            if (t == null && !scannedDir)
            {
                scannedDir = true;
                foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    var n = Path.GetFileNameWithoutExtension(dll);
                    if (n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n.StartsWith("testhost")) continue;
                    if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == n)) continue;
                    try { AssemblyLoadContext.Default.LoadFromAssemblyPath(dll); } catch { }
                }
                t = Search(name);
            }
            if (t != null) typeCache[name] = t;
            return t;
        }
        static Type Search(string name)
        {
            Type found = null;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                foreach (var x in types)
                    if (x.Name == name && typeof(Object).IsAssignableFrom(x) && !x.IsAbstract)
                    {
                        if (x.Namespace == null) return x;     // the game's own classes first
                        found ??= x;
                    }
            }
            return found;
        }

        // ---------- lifecycle ----------

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>A method by name on the type or its bases, private too (the most derived one).</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) break;
            }
            methodCache[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a lifecycle message if the script has it (an IEnumerator result runs as a coroutine).</summary>
        static void Message(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            Call(() =>
            {
                var r = m.Invoke(mb, null);
                if (r is IEnumerator e) StartCoroutine(mb, e);
            });
        }

        internal static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c.destroyed) continue;
                if (c is MonoBehaviour mb)
                {
                    if (!mb.awoken) { mb.awoken = true; Message(mb, "Awake"); }
                    if (mb.isEnabled && !mb.onEnableDone && !mb.destroyed && g.activeInHierarchy) Enable(mb);
                }
                else if (c is Animator an && an.isEnabled) an.PlayDefault();
            }
            foreach (var child in g.tr.children.ToArray())
                if (!child.destroyed && child.go.activeInHierarchy) Activate(child.go);
        }

        static void Enable(MonoBehaviour mb)
        {
            mb.onEnableDone = true;
            Message(mb, "OnEnable");
            if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb && mb.onEnableDone && !mb.destroyed)
                {
                    mb.onEnableDone = false;
                    Message(mb, "OnDisable");
                }
            foreach (var child in g.tr.children.ToArray())
                if (!child.destroyed && child.go.activeSelf) Deactivate(child.go);
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (b is MonoBehaviour mb)
            {
                if (value && !mb.onEnableDone)
                {
                    if (!mb.awoken) { mb.awoken = true; Message(mb, "Awake"); }
                    Enable(mb);
                }
                else if (!value && mb.onEnableDone)
                {
                    mb.onEnableDone = false;
                    Message(mb, "OnDisable");
                }
            }
            else if (b is Animator an && value) an.PlayDefault();
        }

        static void RunStarts()
        {
            for (int guard = 0; pendingStart.Count > 0 && guard < 100; guard++)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in batch)
                {
                    if (mb.started || mb.destroyed) continue;
                    if (!mb.isActiveAndEnabled) continue; // waits for OnEnable again
                    mb.started = true;
                    Message(mb, "Start");
                }
            }
        }

        internal static Component AddComponent(GameObject g, Type t, bool lifecycle)
        {
            if (t == typeof(Transform) || t == typeof(RectTransform)) return g.tr;
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && g.GetComponent(rc.m_Type0) == null) AddComponent(g, rc.m_Type0, lifecycle);
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = g;
            g.components.Add(c);
            if (lifecycle && g.activeInHierarchy)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.awoken = true;
                    Message(mb, "Awake");
                    if (mb.isEnabled && !mb.destroyed && g.activeInHierarchy && !mb.onEnableDone) Enable(mb);
                }
                else if (c is Animator an) an.PlayDefault();
            }
            return c;
        }

        // ---------- destroy ----------

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            pendingDestroys.Add((gameTime + t, obj));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 20; guard++)
            {
                var due = pendingDestroys.Where(p => p.due <= gameTime + 1e-6).ToList();
                if (due.Count == 0) break;
                pendingDestroys.RemoveAll(p => p.due <= gameTime + 1e-6);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                DestroyTree(g);
                if (g.tr.parentT != null) g.tr.parentT.children.Remove(g.tr);
                roots.Remove(g);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnableDone) { mb.onEnableDone = false; Message(mb, "OnDisable"); }
                    if (mb.awoken) Message(mb, "OnDestroy");
                    coroutines.RemoveAll(co => co.owner == mb);
                }
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Message(mb, "OnDestroy");
            if (g.disposables != null)
                foreach (var d in g.disposables.ToArray()) Call(d.Dispose);
            foreach (var child in g.tr.children.ToArray()) DestroyTree(child.go);
            foreach (var c in g.components) c.destroyed = true;
            g.destroyed = true;
            coroutines.RemoveAll(co => co.owner.go == g);
            pendingStart.RemoveAll(mb => mb.go == g);
        }

        internal static void KeepOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g == null) return;
            g.tr.root.go.keepOnLoad = true;
        }

        // ---------- messages ----------

        internal static object ConvertArg(object value, Type t)
        {
            if (value == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(value)) return value;
            if (value is GameObject g && typeof(Component).IsAssignableFrom(t)) return g.GetComponent(t);
            if (value is Component c && t == typeof(GameObject)) return c.gameObject;
            if (value is string s)
            {
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
                if (t == typeof(object)) return s;
                return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (t == typeof(string)) return value.ToString();
            return Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Calls the method on every script of the object that has it; returns whether one had it.</summary>
        static bool Deliver(GameObject g, string name, object value, bool hasValue)
        {
            if (g.destroyed || !g.activeInHierarchy) return false;
            bool any = false;
            foreach (var mb in g.GetComponents<MonoBehaviour>())
            {
                var m = FindMethod(mb.GetType(), name);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                Call(() =>
                {
                    object[] args = ps.Length == 0 ? null : new[] { hasValue ? ConvertArg(value, ps[0].ParameterType) : ConvertArg(null, ps[0].ParameterType) };
                    var r = m.Invoke(mb, args);
                    if (r is IEnumerator e) StartCoroutine(mb, e);
                });
            }
            return any;
        }

        internal static void SendMessage(GameObject g, string name, object value, bool hasValue, SendMessageOptions opt)
        {
            if (!Deliver(g, name, value, hasValue) && opt == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void BroadcastMessage(GameObject g, string name, object value, bool hasValue, SendMessageOptions opt)
        {
            bool any = false;
            var list = new List<GameObject>();
            Walk(g, list);
            foreach (var x in list) any |= Deliver(x, name, value, hasValue);
            if (!any && opt == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + name + " has no receiver!");
        }

        // ---------- coroutines, timers ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.lastStepFrame = frameCount;
            co.waitFor = null;
            bool more = false;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { PrintException(e); }
            if (!more) { co.done = true; coroutines.Remove(co); return; }
            // Only a Coroutine, a WWW or a nested IEnumerator holds the routine back; any other
            // yielded object, null included, resumes it on the next frame. Instructions such as
            // WaitForEndOfFrame or WaitForFixedUpdate, which Unity honours, therefore wait just
            // one frame here unless they are themselves enumerators.
            switch (co.routine.Current)
            {
                case Coroutine c: co.waitFor = c; break;
                case WWW w: co.waitFor = w; break;
                case IEnumerator e: co.waitFor = StartCoroutine(co.owner, e); break;
                default: co.waitFor = null; break;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitFor)
            {
                case Coroutine c: return c.done;
                case WWW w: return w.isDone;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.lastStepFrame == frameCount) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
                if (Ready(co)) Step(co);
            }
        }

        /// <summary>An engine timer in game time (animation events).</summary>
        internal static void Schedule(double seconds, Action action) =>
            scheduled.Add(new Scheduled { due = gameTime + seconds, action = action });

        static void RunScheduled()
        {
            foreach (var s in scheduled.ToArray())
            {
                if (gameTime < s.due - 1e-6) continue;
                scheduled.Remove(s);
                Call(s.action);
            }
        }

        // ---------- Instantiate ----------

        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent, bool worldSpace)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>(), 0);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(src, map);
            foreach (var kv in map.ToArray())
                if (kv.Key is Component sc) CopyFields(sc, kv.Value, map, 0);
            clone.name = src.name + "(Clone)";
            if (parent != null && !parent.destroyed)
            {
                clone.tr.parentT = parent;
                parent.children.Add(clone.tr);
                if (worldSpace) { clone.tr.position = src.tr.position; clone.tr.rotation = src.tr.rotation; }
            }
            else AddRoot(clone);
            if (pos.HasValue) clone.tr.position = pos.Value;
            if (rot.HasValue) clone.tr.rotation = rot.Value;
            if (clone.activeInHierarchy) Activate(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, false, src.tr is RectTransform)
            {
                tag = src.tag, selfActive = src.selfActive
            };
            map[src] = g; map[src.tr] = g.tr;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = g;
                g.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.tr.children)
            {
                var cg = CloneTree(child.go, map);
                cg.tr.parentT = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == typeof(EngineHost).Assembly) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out var v)) f.SetValue(dst, v);
                }
        }

        static bool TryCopy(object v, Type ft, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null) return true;
            var t = v.GetType();
            if (v is Object o) { result = map.TryGetValue(o, out var m) ? m : o; return true; }
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            // Any struct is copied as it stands, even one without [Serializable]. Unity's
            // Instantiate does not serialize such a custom struct, so there the field keeps its
            // default value.
            if (t.IsValueType) return true;
            if (depth > 8) return false;
            if (t.IsArray)
            {
                var a = (Array)v; var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), t.GetElementType(), map, depth + 1, out var e)) na.SetValue(e, i);
                result = na; return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)v; var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in l) { TryCopy(x, t.GetGenericArguments()[0], map, depth + 1, out var e); nl.Add(e); }
                result = nl; return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition && t.Namespace?.StartsWith("System") != true)
            {
                object n;
                try { n = Activator.CreateInstance(t, true); }
                catch { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
                CopyFields(v, n, map, depth + 1);
                result = n; return true;
            }
            return false; // not serialized by Unity: the copy keeps its own initial value
        }
    }
}
