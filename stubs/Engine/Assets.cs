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
    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>A blank JPEG of the texture's size (the picture itself is not kept).</summary>
        public byte[] EncodeToJPG() => BlankImage.Jpeg(width, height);
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Always the unit rectangle here, where Unity gives the sprite's own rectangle in pixels
        /// of its texture.
        /// </summary>
        public Rect rect { get; } = new Rect(0, 0, 1, 1);
    }

    internal static class BlankImage
    {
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
            // Sprites, textures, audio clips and materials are made for any path whether or not a
            // file is there, while Unity returns null for an asset it cannot find.
            if (type == typeof(Sprite)) return BlankSprite(baseName);
            // Every texture is 1 by 1 whatever the image's size, unlike Unity, which reports its
            // real width and height.
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1) { name = baseName };
            if (type == typeof(AudioClip)) return new AudioClip { name = baseName };
            if (type == typeof(Material)) return new Material { name = baseName };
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
                return null;
            }
            if (imageExt.Contains(ext)) return new Texture2D(1, 1) { name = baseName };
            if (soundExt.Contains(ext)) return new AudioClip { name = baseName };
            return null;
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
            new Sprite { name = name };

        /// <summary>One blank asset per file in Resources/&lt;path&gt;/, named as the file.</summary>
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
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

    }
}
