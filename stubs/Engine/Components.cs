// Stands in for Unity's built-in components: Camera, Canvas, renderers, meshes, colliders, Animator (state + animation events from the object file) and AudioSource (prints
// what plays). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main =>
            EngineHost.AllObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        /// <summary>The camera rendering now (set by the frame loop during OnWillRenderObject).</summary>
        public static Camera current { get; internal set; }

        float Aspect => (float)Screen.width / Screen.height;
        float HalfHeightAt(float d) => orthographic ? orthographicSize : d * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        /// <summary>Screen pixels (x, y) and a distance z in front of the camera to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = HalfHeightAt(p.z), w = h * Aspect;
            var local = new Vector3((p.x / Screen.width * 2 - 1) * w, (p.y / Screen.height * 2 - 1) * h, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float h = HalfHeightAt(l.z), w = h * Aspect;
            if (h == 0) return new Vector3(Screen.width / 2f, Screen.height / 2f, l.z);
            return new Vector3((l.x / w + 1) / 2 * Screen.width, (l.y / h + 1) / 2 * Screen.height, l.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward);
            var far = ScreenToWorldPoint(new Vector3(p.x, p.y, 1));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        internal Material() { }
    }

    public class Renderer : Component
    {
        [SerializeField] bool enabledFlag = true;
        Material mat;
        /// <summary>
        /// Only readable in this stub; Unity's Renderer.enabled can be set as well.
        /// </summary>
        public bool enabled => enabledFlag;
        /// <summary>The object's own material (made on first use, like Unity's instance material).</summary>
        public Material material { get => mat ??= new Material(); set => mat = value; }
    }
    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public Bounds bounds;
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; }
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var f = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) / 2, max - min);
        }
        /// <summary>Reorders nothing: the mesh is never drawn.</summary>
        public void Optimize() { }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public class Collider : Component
    {
        [SerializeField] bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public bool isTrigger;

        /// <summary>A ray against this collider's shape (in world space).</summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            if (!enabledFlag || !gameObject.activeInHierarchy) return false;
            var inv = Quaternion.Inverse(transform.rotation);
            Vector3 s = transform.lossyScale;
            Vector3 o = inv * (ray.origin - transform.position), d = inv * ray.direction;
            o = new Vector3(o.x / s.x, o.y / s.y, o.z / s.z); d = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            if (!LocalRaycast(o, d, out float t, out Vector3 n)) return false;
            Vector3 wp = transform.TransformPoint(o + d * t);
            float dist = Vector3.Distance(ray.origin, wp);
            if (dist > maxDistance) return false;
            hit = new RaycastHit { point = wp, normal = (transform.rotation * n).normalized, distance = dist, collider = this };
            return true;
        }
        internal virtual bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 n) { t = 0; n = Vector3.up; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; n = Vector3.up; t = 0;
            Vector3 nrm = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                float sign = -1;
                if (t1 > t2) { var tt = t1; t1 = t2; t2 = tt; sign = 1; }
                if (t1 > tmin) { tmin = t1; nrm = Vector3.zero; nrm[i] = sign; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            t = tmin >= 0 ? tmin : tmax; n = nrm;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = float.PositiveInfinity; n = Vector3.up;
            if (sharedMesh == null) return false;
            var v = sharedMesh.vertices; var tr = sharedMesh.triangles;
            bool found = false;
            for (int i = 0; i + 2 < tr.Length; i += 3)
            {
                Vector3 a = v[tr[i]], b = v[tr[i + 1]], c = v[tr[i + 2]];
                Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-9f) continue;
                float inv = 1 / det; Vector3 s = o - a;
                float u = Vector3.Dot(s, p) * inv; if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(d, q) * inv; if (w < 0 || u + w > 1) continue;
                float tt = Vector3.Dot(e2, q) * inv;
                if (tt >= 0 && tt < t) { t = tt; n = Vector3.Cross(e1, e2).normalized; found = true; }
            }
            return found;
        }
    }

    /// <summary>
    /// Records the state it is told to play and sends the animation events the object file
    /// declares for that state: events="State:Method:seconds[;State:Method:seconds]"; state="S"
    /// is a default state played when the Animator is enabled.
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField] string events = "";
        [SerializeField] string state = "";
        string current = "";
        [NonSerialized] int playId;

        /// <summary>The state last played.</summary>
        public string currentState => current;

        internal void PlayDefault() { if (!string.IsNullOrEmpty(state)) Play(state, 0, 0f); }

        /// <summary>
        /// The layer and normalizedTime arguments are ignored: events are timed from the start of
        /// the state, where Unity would begin the state at that fraction of its length.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            current = stateName;
            int id = ++playId;
            foreach (var ev in (events ?? "").Split(';'))
            {
                var p = ev.Trim().Split(':');
                if (p.Length < 2 || p[0] != stateName) continue;
                float sec = p.Length > 2 ? float.Parse(p[2], CultureInfo.InvariantCulture) : 0f;
                string method = p[1];
                string arg = p.Length > 3 ? p[3] : null;
                EngineHost.Schedule(sec, () =>
                {
                    if (id != playId || destroyed || !isActiveAndEnabled) return;
                    if (arg != null) gameObject.SendMessage(method, arg);
                    else gameObject.SendMessage(method);
                });
            }
        }
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing; prints one line per play and stop with the clip's name and volume.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Stored as given; Unity clamps a source's volume to the range 0 to 1.
        /// </summary>
        public float volume = 1f;
        public bool loop;
        [NonSerialized] bool playing;

        public void Play()
        {
            playing = true;
            EngineHost.Print("[sound] play " + ClipName(clip) + " volume " + Vol(volume) + (loop ? " loop" : ""));
        }
        public void Stop()
        {
            if (playing) EngineHost.Print("[sound] stop " + ClipName(clip) + " volume " + Vol(volume));
            playing = false;
        }
        static string ClipName(AudioClip c) => c == null ? "(none)" : c.name;
        static string Vol(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
