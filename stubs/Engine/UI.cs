// Stands in for UnityEngine.UI and UnityEngine.Events: Graphic, Image, Text, Button, Toggle,
// ToggleGroup and UnityEvent (with persistent calls read from the object files). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>A call set in an object file: "path:Method[:argument]" on the object at path.</summary>
    [Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string targetPath;   // looked up by GameObject.Find when the file had no such object
        public string method;
        public string argument;

        /// <summary>
        /// In Unity a persistent call names one serialized target object and component. This stub
        /// instead looks the object up by path when it has no target, then calls the method on the
        /// first component that has a method of that name. It logs an error rather than throwing
        /// when either lookup fails.
        /// </summary>
        internal void Invoke(object dynamicArg, bool hasDynamic)
        {
            var t = target != null ? target : GameObject.Find(targetPath);
            if (t == null) { Debug.LogError("No object " + targetPath + " for " + method); return; }
            foreach (var c in t.GetComponents<Component>())
            {
                var m = EngineHost.FindMethod(c.GetType(), method);
                if (m == null) continue;
                var ps = m.GetParameters();
                object[] args;
                if (ps.Length == 0) args = null;
                else if (argument != null) args = new[] { EngineHost.ConvertArg(argument, ps[0].ParameterType) };
                else if (hasDynamic) args = new[] { EngineHost.ConvertArg(dynamicArg, ps[0].ParameterType) };
                else args = new[] { ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
                EngineHost.Call(() => m.Invoke(c, args));
                return;
            }
            Debug.LogError("No method " + method + " on " + t.name);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Only the persistent calls are run, and there is no AddListener. Unity's UnityEvent also
        /// holds listeners added at run time through AddListener and RemoveListener, and invokes
        /// them after the persistent calls.
        /// </summary>
        public void Invoke()
        {
            foreach (var p in persistentCalls.ToArray()) p.Invoke(null, false);
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg)
        {
            foreach (var p in persistentCalls.ToArray()) p.Invoke(arg, true);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        /// <summary>Builds the mesh to draw; nothing is drawn here, so it is never called.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    /// <summary>The vertices a Graphic would draw.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<Vector3> verts = new List<Vector3>();
        public void Clear() => verts.Clear();
        public void Dispose() { }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        /// <summary>A click as the user makes it: only when active, enabled and interactable.</summary>
        public void Press()
        {
            if (!isActiveAndEnabled || !interactable) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && isActiveAndEnabled) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); }
            }
        }

        /// <summary>Turning one on turns the others of its group off, firing their events.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        void Set(bool value, bool send)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && isActiveAndEnabled)
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.m_AllowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            if (send) onValueChanged.Invoke(m_IsOn);
        }

        void OnEnable() { if (m_Group != null) m_Group.RegisterToggle(this); }
        void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }

        /// <summary>A click as the user makes it: flips isOn when active, enabled and interactable.</summary>
        public void Press()
        {
            if (!isActiveAndEnabled || !interactable) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] internal bool m_AllowSwitchOff;
        [NonSerialized] readonly List<Toggle> toggles = new List<Toggle>();

        internal void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void UnregisterToggle(Toggle t) => toggles.Remove(t);
        internal void NotifyToggleOn(Toggle toggle)
        {
            // Nothing checks that the toggle is registered with this group, unlike Unity, which
            // throws an ArgumentException for a toggle that is not part of the group.
            foreach (var t in toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }
        internal bool AnyTogglesOn() => toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn).ToArray();
    }

    /// <summary>A scrolling list; it scrolls nothing here.</summary>
    public class ScrollRect : MonoBehaviour { }
}
