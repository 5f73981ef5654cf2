// Stands in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour: the object
// tree, active state, components and their lifecycle messages (run by EngineHost), messages by
// reflection, Instantiate as a deep copy, Destroy at the end of the frame, Unity's null checks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int nextId = 1;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] readonly int instanceId = nextId++;
        [NonSerialized] string objName = "";

        public virtual string name { get => objName; set => objName = value ?? ""; }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : (o == null && destroyed);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original, null, null, null, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)EngineHost.Clone(original, position, rotation, null, false);

        public static void Destroy(Object obj) => EngineHost.ScheduleDestroy(obj, 0);
        public static void Destroy(Object obj, float t) => EngineHost.ScheduleDestroy(obj, t);
        public static void DestroyObject(Object obj) => EngineHost.ScheduleDestroy(obj, 0);
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => EngineHost.KeepOnLoad(target);

        /// <summary>The enabled components of that type on active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineHost.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>())
                .Where(c => !(c is Behaviour b) || b.enabled).ToArray();

    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;         // a loaded prefab: never active, never run
        [NonSerialized] internal bool keepOnLoad;      // DontDestroyOnLoad (on a root)
        [NonSerialized] internal bool selfActive = true;
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal List<IDisposable> disposables;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register, bool rectTransform = false)
        {
            this.name = name;
            tr = rectTransform ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            if (register) EngineHost.AddRoot(this);
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !isAsset && !destroyed && selfActive && (tr.parentT == null || tr.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool before = activeInHierarchy;
            selfActive = value;
            bool after = activeInHierarchy;
            if (!before && after) EngineHost.Activate(this);
            else if (before && !after) EngineHost.Deactivate(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public Component GetComponentInChildren(Type t, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                var c = GetComponent(t);
                if (c != null) return c;
            }
            foreach (var child in tr.children.ToArray())
            {
                var c = child.go.GetComponentInChildren(t, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)EngineHost.AddComponent(this, typeof(T), true);

        public void SendMessage(string methodName) => EngineHost.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => EngineHost.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => EngineHost.BroadcastMessage(this, methodName, null, false, options);

        /// <summary>Active objects only; "a/b/c" matches an object c whose parent is b whose parent is a.</summary>
        public static GameObject Find(string name) => EngineHost.Find(name);
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineHost.AllObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag => go.tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;   // copied by Instantiate, as Unity keeps a disabled script disabled
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (go != null && go.activeInHierarchy && !destroyed) EngineHost.EnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled => !destroyed && isEnabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnableDone;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object { }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }

    // ---- coroutines ----
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitFor;
        internal bool done;
        internal int lastStepFrame = -1;
        internal Coroutine() { }
    }

    // ---- Debug / Time ----
    public static class Debug
    {
        public static void Log(object message) => EngineHost.Print(Str(message));
        public static void LogError(object message) => EngineHost.Print("Error: " + Str(message));
        static string Str(object m) => m == null ? "Null" : m.ToString();
    }

    public static class Time
    {
        public static float deltaTime => EngineHost.DeltaTime;
        public static float time => (float)EngineHost.gameTime;
    }
}
