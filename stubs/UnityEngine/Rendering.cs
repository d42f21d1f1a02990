// Stand-in for Unity's camera, renderers and asset types. Nothing is drawn: renderers, materials,
// textures, sprites and meshes only hold their data; missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0, 0, 1, 1);
        float? aspectSet;
        /// <summary>Width over height of the view, unless set (as Unity, a set value stays).</summary>
        public float aspect { get => aspectSet ?? pixelWidth / (float)pixelHeight; set => aspectSet = value; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height);
        public static Camera main => Engine.AllObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public static Camera current => main;

        /// <summary>
        /// Always uses the orthographic mapping, whatever orthographic holds, where Unity projects
        /// through the perspective frustum for a perspective camera. For example, with
        /// orthographicSize 5, aspect 2 and a 200 by 100 view, screen point (200, 100) gives x
        /// (1·2−1)·10 = 10 and y 1·5 = 5 from the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = orthographicSize, w = h * aspect;
            var local = new Vector3((s.x / pixelWidth * 2f - 1f) * w, (s.y / pixelHeight * 2f - 1f) * h, s.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float h = orthographicSize, w = h * aspect;
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / w + 1f) / 2f * pixelWidth, (local.y / h + 1f) / 2f * pixelHeight, local.z);
        }
        public Shader replacementShader; public string replacementTag;
        public void SetReplacementShader(Shader shader, string tag) { replacementShader = shader; replacementTag = tag; }
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader carrying the name, even for a name no shader has, where
        /// Unity returns null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; foreach (var kv in source.props) props[kv.Key] = kv.Value; name = source.name; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        T Get<T>(string k, T d) => props.TryGetValue(k, out var v) && v is T t ? t : d;
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetInt(string n, int i) => props[n] = (float)i;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureOffset(string n, Vector2 o) => props[n + "_ST_offset"] = o;
        public Vector2 GetTextureOffset(string n) => Get(n + "_ST_offset", Vector2.zero);
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32, Default }

    public partial class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }
    public partial class Texture2D : Texture
    {
        internal Color[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = Enumerable.Repeat(Color.white, Math.Max(1, width * height)).ToArray();
        }
        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped to the edge, even with wrapMode Repeat,
            // where Unity repeats them.
            x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>Reads the size of a PNG or JPEG; the picture itself stays blank (nothing is drawn).</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int w, out int h)) return false;
            width = w; height = h; pixels = Enumerable.Repeat(Color.white, w * h).ToArray();
            encoded = data;
            return true;
        }
        internal byte[] encoded;
        /// <summary>
        /// Returns the bytes last given to LoadImage unchanged, so SetPixel edits never reach the
        /// output, where Unity encodes the current pixels.
        /// </summary>
        public byte[] EncodeToPNG() => encoded ?? Png.Blank(width, height);
        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) return false;
                    int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { h = d[i + 5] << 8 | d[i + 6]; w = d[i + 7] << 8 | d[i + 8]; return w > 0 && h > 0; }
                    i += 2 + len;
                }
            }
            return false;
        }
    }
    /// <summary>Writes a blank PNG of the given size (the stand-in draws nothing).</summary>
    internal static class Png
    {
        internal static byte[] Blank(int w, int h)
        {
            var raw = new System.IO.MemoryStream();
            for (int y = 0; y < h; y++) { raw.WriteByte(0); for (int x = 0; x < w * 4; x++) raw.WriteByte(255); }
            var z = new System.IO.MemoryStream();
            using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var o = new System.IO.MemoryStream();
            o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(o, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 });
            Chunk(o, "IDAT", z.ToArray());
            Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }
        static uint Crc(byte[] d)
        {
            uint c = 0xFFFFFFFF;
            foreach (var b in d) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            return ~c;
        }
        static void Chunk(System.IO.Stream o, string type, byte[] data)
        {
            var t = System.Text.Encoding.ASCII.GetBytes(type);
            void Be(uint v) { o.WriteByte((byte)(v >> 24)); o.WriteByte((byte)(v >> 16)); o.WriteByte((byte)(v >> 8)); o.WriteByte((byte)v); }
            Be((uint)data.Length); o.Write(t); o.Write(data);
            Be(Crc(t.Concat(data).ToArray()));
        }
    }
    public partial class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public bool useMipMap { get; set; }
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        /// <summary>
        /// The format argument is dropped and no member records it.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public bool Create() => true;
        public void Release() { }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public partial class Mesh : Object
    {
        public Vector3[] vertices { get => (Vector3[])v.Clone(); set => v = (Vector3[])value.Clone(); }
        Vector3[] v = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount => v.Length;
        public Bounds bounds { get { if (v.Length == 0) return new Bounds(); var b = new Bounds(v[0], Vector3.zero); foreach (var p in v) b.Encapsulate(p); return b; } }
        /// <summary>
        /// The submesh index is ignored and each call replaces the whole triangle list, where Unity
        /// keeps one list per submesh.
        /// </summary>
        public void SetTriangles(int[] t, int submesh) => triangles = t;
        /// <summary>
        /// Normals become zero vectors, where Unity computes them from the triangles.
        /// </summary>
        public void RecalculateNormals() { normals = new Vector3[v.Length]; }
        internal static Mesh Copy(Mesh m) => m == null ? new Mesh() : new Mesh { v = m.v, uv = m.uv, colors = m.colors, normals = m.normals, triangles = m.triangles, name = m.name };
        /// <summary>
        /// Only vertices and triangles are emptied, and uv, colors and normals keep their arrays,
        /// where Unity clears all vertex data.
        /// </summary>
        public void Clear() { v = new Vector3[0]; triangles = new int[0]; }
    }
    public partial class MeshFilter : Component
    {
        Mesh shared, own;
        [NonSerialized] MeshFilter owner;
        public Mesh sharedMesh { get => own != null && owner == this ? own : shared; set { shared = value; own = null; } }
        /// <summary>As in Unity, the first use of mesh gives this filter a copy of its own to edit.</summary>
        public Mesh mesh
        {
            get
            {
                if (own == null || owner != this) { own = Mesh.Copy(own ?? shared); owner = this; }
                return own;
            }
            set { shared = value; own = value; owner = this; }
        }
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        Material[] mats = { new Material((Shader)null) };
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        /// <summary>
        /// Returns the shared material itself, so edits reach every other holder of it, where
        /// Unity's getter gives the renderer its own copy on first use.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        /// <summary>
        /// Hands out the array itself, so writing an element changes the renderer, where Unity's
        /// getter returns a copy.
        /// </summary>
        public Material[] materials { get => mats; set => mats = value; }
        public int sortingOrder { get; set; }
        /// <summary>
        /// True while enabled and active, whether or not any camera sees it, where Unity reports
        /// whether a camera renders it.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.one);
        public Bounds bounds => transform.TransformBounds(LocalBounds);
    }
    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : new Bounds(Vector3.zero, new Vector3(1, 1, 0));
    }
    public partial class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds { get { var m = GetComponent<MeshFilter>()?.sharedMesh; return m != null && m.vertexCount > 0 ? m.bounds : base.LocalBounds; } }
    }
    public partial class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        public Mesh sharedMesh;
        public void SetBlendShapeWeight(int index, float value) => weights[index] = value;
        public float GetBlendShapeWeight(int index) => weights.TryGetValue(index, out var w) ? w : 0f;
    }

    public partial class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
