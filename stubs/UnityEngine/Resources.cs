// Stand-in for Unity's assets and Resources folder: Resources.Load finds Resources/<path>.* in the
// output folder. A .prefab file is a prefab (scene-file format, kept out of the scene), .json/.txt a
// TextAsset, anything else a blank asset of the asked type named after the file (textures blank
// and readable, 64x64). A missing path gives null. The same path gives the same asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        /// <summary>The Resources folder (the output's by default).</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path)), name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f).ToList();
            foreach (var f in files) { var o = FromFile(f, type); if (o != null) return o; }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (File.Exists(dir) || !Directory.Exists(dir)) return new[] { Load(path, type) }.Where(o => o != null).ToArray();
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f => FromFile(f, type)).Where(o => o != null).ToArray();
        }
        public static void UnloadUnusedAssets() { }
        internal static void Clear() => cache.Clear();

        static Object FromFile(string file, Type type)
        {
            if (cache.TryGetValue((file, type), out var cached)) return cached;
            string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".meta") return null;
            Object asset;
            if (ext == ".prefab")
            {
                if (!type.IsAssignableFrom(typeof(GameObject)) && !typeof(Component).IsAssignableFrom(type)) return null;
                var go = SceneFile.LoadPrefab(file);
                go.name = name;
                asset = typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            else if (ext == ".json" || ext == ".txt" || ext == ".bytes")
            {
                if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
                asset = new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file));
            }
            else
            {
                Type t = type == typeof(Object) ? DefaultType(ext) : type;
                if (t == null || t.IsAbstract || !typeof(Object).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) return null;
                if (t == typeof(Texture2D) || t == typeof(Texture)) asset = new Texture2D(64, 64);
                else if (t == typeof(Sprite)) asset = Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
                else asset = (Object)Activator.CreateInstance(t, true);
            }
            if (asset == null) return null;
            asset.name = name;
            return cache[(file, type)] = asset;
        }

        static Type DefaultType(string ext) => ext switch
        {
            ".png" or ".jpg" or ".jpeg" => typeof(Texture2D),
            ".wav" or ".mp3" or ".ogg" => typeof(AudioClip),
            ".mat" => typeof(Material),
            ".physicmaterial" => typeof(PhysicMaterial),
            _ => null
        };
    }

    public class TextAsset : Object
    {
        readonly string content;
        readonly byte[] data;
        public TextAsset() : this("", new byte[0]) { }
        internal TextAsset(string text, byte[] bytes) { content = text; data = bytes; }
        public string text => content;
        public byte[] bytes => data;
        public override string ToString() => content;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>A texture with real pixels; blank (white) when loaded as placeholder art.</summary>
    public class Texture2D : Texture
    {
        internal Color32[] pixels;
        public TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Resize(width, height);
        }
        public bool Resize(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = Enumerable.Repeat(new Color32(255, 255, 255, 255), Math.Max(0, width * height)).ToArray();
            return true;
        }
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => pixels.Select(p => (Color)p).ToArray();
        public void SetPixels(Color[] colors) { for (int i = 0; i < colors.Length && i < pixels.Length; i++) pixels[i] = colors[i]; }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length && i < pixels.Length; i++) pixels[i] = colors[i]; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public byte[] EncodeToPNG() => Encode(false, 0);
        public byte[] EncodeToJPG(int quality = 75) => Encode(true, quality);
        /// <summary>Encoding is handed on to StbImageWriteSharp.</summary>
        byte[] Encode(bool jpg, int quality)
        {
            var rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    rgba[i] = p.r; rgba[i + 1] = p.g; rgba[i + 2] = p.b; rgba[i + 3] = p.a;
                }
            var stream = new MemoryStream();
            var writer = new StbImageWriteSharp.ImageWriter();
            if (jpg) writer.WriteJpg(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            else writer.WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
        /// <summary>Decoding is handed on to StbImageSharp; the texture takes the image's size. Null data throws, as in Unity.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            try
            {
                var img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                Resize(img.Width, img.Height);
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        int i = (y * width + x) * 4;
                        pixels[(height - 1 - y) * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                    }
                return true;
            }
            catch (Exception) { return false; }
        }
        /// <summary>Reads the screen: the stand-in renders nothing, so the pixels are the blank clear colour.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
        public Vector3 size { get => extents * 2; set => extents = value / 2; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Material: a colour, a texture and named properties; rendering is not rebuilt.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
        public Material() { }
        public Material(Material source) { name = source.name; shader = source.shader; foreach (var p in source.properties) properties[p.Key] = p.Value; }
        public Material(Shader shader) { this.shader = shader; }
        public bool HasProperty(string name) => name == "_Color" || name == "_MainTex" || properties.ContainsKey(name);
        public Color GetColor(string name) => properties.TryGetValue(name, out var v) ? (Color)v : Color.white;
        public void SetColor(string name, Color c) => properties[name] = c;
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) ? (float)v : 0;
        public void SetFloat(string name, float f) => properties[name] = f;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? (Texture)v : null;
        public void SetTexture(string name, Texture t) => properties[name] = t;
    }

    public class PhysicMaterial : Object
    {
        public float bounciness, dynamicFriction = 0.6f, staticFriction = 0.6f;
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public float length => 1f;
    }

    public class AnimationClip : Object { public float length = 1; }
    /// <summary>An animator controller asset; its clips are those the asset names (none for a blank one).</summary>
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }
    public class Mesh : Object { }
    public class Font : Object { }
}
