// Stands in for Unity's assets and Resources: data tables (ScriptableObject) read with
// XmlSerializer, prefabs read from the object file format, and blank placeholders for art and
// sound, all from Resources/ next to the running program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public void SetPixel(int x, int y, Color c) { }
        public Color GetPixel(int x, int y) => Color.clear;
        public void Apply() { }
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>A blank JPEG of the texture's size (the picture itself is not kept).</summary>
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality) => BlankImage.Jpeg(width, height);
        public byte[] EncodeToPNG() => BlankImage.Png;
        public static Texture2D whiteTexture => new Texture2D(1, 1) { name = "white" };
        public static Texture2D blackTexture => new Texture2D(1, 1) { name = "black" };
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int w, int h, int depth) { width = w; height = h; }
        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; } = new Rect(0, 0, 1, 1);
        public Vector2 pivot { get; internal set; } = new Vector2(0.5f, 0.5f);
        public float pixelsPerUnit { get; internal set; } = 100;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class TextAsset : Object
    {
        readonly string content; readonly byte[] data;
        public TextAsset(string text) { content = text; data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; content = System.Text.Encoding.UTF8.GetString(bytes); }
        public string text => content;
        public byte[] bytes => data;
    }

    internal static class BlankImage
    {
        // a 1x1 transparent PNG
        internal static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        internal static byte[] Jpeg(int w, int h)
        {
            // SOI, a comment with the size, EOI: enough to stand for a picture that is never shown
            var text = System.Text.Encoding.ASCII.GetBytes("blank " + w + "x" + h);
            var b = new List<byte> { 0xFF, 0xD8, 0xFF, 0xFE, (byte)((text.Length + 2) >> 8), (byte)((text.Length + 2) & 0xFF) };
            b.AddRange(text);
            b.AddRange(new byte[] { 0xFF, 0xD9 });
            return b.ToArray();
        }
    }

    public class ResourceRequest { public Object asset; public bool isDone => true; }

    /// <summary>Resources/ next to the running program (AppContext.BaseDirectory).</summary>
    public static class Resources
    {
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".bmp", ".gif" };
        static readonly string[] soundExt = { ".wav", ".mp3", ".ogg", ".aif" };
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, null);

        public static Object Load(string path, Type type)
        {
            string key = (type?.FullName ?? "?") + "|" + path;
            if (cache.TryGetValue(key, out var hit) && !Object.IsNull(hit)) return hit;
            Object result = LoadUncached(path, type);
            if (result != null) cache[key] = result;
            return result;
        }

        static Object LoadUncached(string path, Type type)
        {
            string baseName = Path.GetFileName(path);
            string xml = Path.Combine(Root, path + ".xml");
            if (type == typeof(Sprite)) return BlankSprite(baseName);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1) { name = baseName };
            if (type == typeof(AudioClip)) return new AudioClip { name = baseName };
            if (type == typeof(TextAsset))
            {
                var f = FindFile(path, null);
                return f == null ? null : new TextAsset(File.ReadAllBytes(f)) { name = baseName };
            }
            if (type == typeof(GameObject))
                return File.Exists(xml) ? ObjectFile.LoadPrefab(xml, baseName) : null;
            if (type != null && typeof(ScriptableObject).IsAssignableFrom(type))
                return File.Exists(xml) ? ReadTable(xml, type, baseName) : null;
            if (type != null && typeof(Component).IsAssignableFrom(type))
                return File.Exists(xml) ? ObjectFile.LoadPrefab(xml, baseName).GetComponent(type) : null;
            // untyped: what the file found holds
            string file = FindFile(path, null);
            if (file == null) return null;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".xml")
            {
                string root;
                using (var r = XmlReader.Create(file)) { r.MoveToContent(); root = r.LocalName; }
                if (root == "GameObject") return ObjectFile.LoadPrefab(file, baseName);
                var t = EngineHost.FindType(root);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return ReadTable(file, t, baseName);
                return new TextAsset(File.ReadAllBytes(file)) { name = baseName };
            }
            if (imageExt.Contains(ext)) return new Texture2D(1, 1) { name = baseName };
            if (soundExt.Contains(ext)) return new AudioClip { name = baseName };
            return new TextAsset(File.ReadAllBytes(file)) { name = baseName };
        }

        static string FindFile(string path, string[] exts)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name &&
                    (exts == null || exts.Contains(Path.GetExtension(f).ToLowerInvariant())));
        }

        static Object ReadTable(string file, Type type, string name)
        {
            var ser = new XmlSerializer(type, new XmlRootAttribute(type.Name));
            using var s = File.OpenRead(file);
            var o = (ScriptableObject)ser.Deserialize(s);
            o.name = name;
            return o;
        }

        static Sprite BlankSprite(string name) =>
            new Sprite { name = name, texture = new Texture2D(1, 1) { name = name } };

        /// <summary>One blank asset per file in Resources/&lt;path&gt;/, named as the file.</summary>
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            var list = new List<Object>();
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string rel = path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f);
                    Object o = type == typeof(Object) ? Load(rel) : Load(rel, type);
                    if (o != null && type.IsInstanceOfType(o)) list.Add(o);
                }
            else if (type == typeof(Sprite) && File.Exists(Path.Combine(Root, path + ".png")))
                list.Add(BlankSprite(Path.GetFileName(path))); // a single-sprite sheet
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path) };
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path) };
        public static void UnloadUnusedAssets() { }
        public static void UnloadAsset(Object o) { }
    }
}
