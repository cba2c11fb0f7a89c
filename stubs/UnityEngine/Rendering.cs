// Stand-in for the Unity engine: colours (Color, Color32, Gradient) and the rendering objects
// (Renderer, SpriteRenderer, TrailRenderer, MeshFilter, Mesh, Material,
// Shader, Texture, Texture2D, Sprite, SpriteMask, Camera). Nothing is drawn: these keep the values
// set on them. Camera maps world <-> screen with a plain orthographic projection.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);

        public static Color Lerp(Color a, Color b, float t) { t = Mathf.Clamp01(t); return LerpUnclamped(a, b, t); }
        public static Color LerpUnclamped(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        public static bool operator ==(Color lhs, Color rhs) => (new Vector4(lhs.r, lhs.g, lhs.b, lhs.a) == new Vector4(rhs.r, rhs.g, rhs.b, rhs.a));
        public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);
        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        public override bool Equals(object other) => other is Color c && Equals(c);
        public bool Equals(Color o) => r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
        public override int GetHashCode() => ((Vector4)this).GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    [Serializable]
    public struct Color32 : IEquatable<Color32>
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object obj) => obj is Color32 c && Equals(c);
        public override int GetHashCode() => (r << 24) | (g << 16) | (b << 8) | a;
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode { get; set; }

        /// <summary>
        /// Keys cannot be set in this stub, so Evaluate always gives opaque white from the two
        /// default keys, in either mode. Unity's Gradient takes keys through colorKeys, alphaKeys
        /// and SetKeys.
        /// </summary>
        public Color Evaluate(float time)
        {
            var c = EvalColor(time);
            c.a = EvalAlpha(time);
            return c;
        }

        Color EvalColor(float t)
        {
            var k = m_ColorKeys;
            if (k.Length == 0) return Color.white;
            if (t <= k[0].time) return k[0].color;
            for (int i = 1; i < k.Length; i++)
                if (t <= k[i].time)
                {
                    if (mode == GradientMode.Fixed) return k[i].color;
                    float span = k[i].time - k[i - 1].time;
                    return Color.LerpUnclamped(k[i - 1].color, k[i].color, span > 0 ? (t - k[i - 1].time) / span : 1f);
                }
            return k[k.Length - 1].color;
        }
        float EvalAlpha(float t)
        {
            var k = m_AlphaKeys;
            if (k.Length == 0) return 1f;
            if (t <= k[0].time) return k[0].alpha;
            for (int i = 1; i < k.Length; i++)
                if (t <= k[i].time)
                {
                    if (mode == GradientMode.Fixed) return k[i].alpha;
                    float span = k[i].time - k[i - 1].time;
                    return Mathf.LerpUnclamped(k[i - 1].alpha, k[i].alpha, span > 0 ? (t - k[i - 1].time) / span : 1f);
                }
            return k[k.Length - 1].alpha;
        }
    }

    // ---------------------------------------------------------------- assets
    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        public Shader() { }
        public static int PropertyToID(string name)
        {
            lock (s_Ids) { if (!s_Ids.TryGetValue(name, out var id)) s_Ids[name] = id = s_Ids.Count + 1; return id; }
        }
        internal static string IdToName(int id) { lock (s_Ids) foreach (var kv in s_Ids) if (kv.Value == id) return kv.Key; return "#" + id; }
    }

    public class Material : Object
    {
        Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public string[] shaderKeywords { get; set; } = new string[0];
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            m_Props = new Dictionary<string, object>(source.m_Props);
            shaderKeywords = (string[])source.shaderKeywords.Clone();
            mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
        }
        internal Material CopyForRenderer()
        {
            var m = new Material(this);
            m.name = name + " (Instance)";
            return m;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        T Get<T>(string name, T def) => m_Props.TryGetValue(name, out var v) && v is T t ? t : def;
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);
        public Texture GetTexture(string name) => Get<Texture>(name, null);
    }

    public enum FilterMode { Point = 0, Bilinear = 1 }
    public enum TextureFormat { RGBAHalf = 17 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public Texture() { }
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;
        public TextureFormat format { get; }
        public bool mipmapChain { get; }
        public int applyCount { get; private set; }

        /// <summary>
        /// The linear argument is ignored in this stub and mipChain is only stored. In Unity,
        /// linear marks the texture as holding linear rather than sRGB colour data, and mipChain
        /// makes mip levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width; this.height = height; format = textureFormat; mipmapChain = mipChain;
            m_Pixels = new Color[Math.Max(0, width * height)];
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        /// <summary>
        /// Apply only counts its calls in applyCount. Unity instead uploads the pixels set since
        /// the last call to the GPU.
        /// </summary>
        public void Apply() => applyCount++;
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public Sprite() { rect = new Rect(0, 0, 100, 100); pivot = new Vector2(50, 50); }

        /// <summary>Size in world units (rect / pixelsPerUnit), centred on the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public sealed class Mesh : Object
    {
        public Mesh() { }
    }

    // ---------------------------------------------------------------- renderers
    public class Renderer : Component
    {
        internal Material[] m_SharedMaterials = new Material[0];
        bool m_Enabled = true;
        bool m_OwnMaterials;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null;
            set { if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1]; m_SharedMaterials[0] = value; m_OwnMaterials = false; }
        }

        /// <summary>As in Unity: the first read makes the renderer its own copy of its materials.</summary>
        public Material material
        {
            get
            {
                MakeOwnMaterials();
                return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null;
            }
            set { sharedMaterial = value; m_OwnMaterials = true; }
        }

        void MakeOwnMaterials()
        {
            if (m_OwnMaterials) return;
            m_OwnMaterials = true;
            if (m_SharedMaterials.Length == 0) m_SharedMaterials = new[] { new Material((Shader)null) { name = "Default-Material (Instance)" } };
            else for (int i = 0; i < m_SharedMaterials.Length; i++) if (m_SharedMaterials[i] != null) m_SharedMaterials[i] = m_SharedMaterials[i].CopyForRenderer();
        }

        internal override void EngineOnCloned(Component original)
        {
            // a copy shares the original's materials until it asks for its own
            m_OwnMaterials = false;
        }

        /// <summary>
        /// The base renderer reports a zero-size box at its transform's position. Unity gives the
        /// world-space box enclosing what the renderer draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                var sb = sprite.bounds;
                var b = new Bounds(transform.TransformPoint(sb.center), Vector3.zero);
                var e = sb.extents;
                for (int i = 0; i < 4; i++)
                    b.Encapsulate(transform.TransformPoint(sb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, 0f)));
                return b;
            }
        }
    }

    public sealed class SpriteMask : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public int clearCount { get; private set; }
        /// <summary>
        /// Clear only counts its calls in clearCount; no trail points are removed, since this stub
        /// keeps none. Unity removes every point of the trail.
        /// </summary>
        public void Clear() => clearCount++;
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_SharedMesh;
        bool m_OwnMesh;
        public Mesh sharedMesh { get => m_SharedMesh; set { m_SharedMesh = value; m_OwnMesh = false; } }
        /// <summary>As in Unity: the first read makes the filter its own copy of the mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_OwnMesh)
                {
                    m_OwnMesh = true;
                    if (m_SharedMesh == null) m_SharedMesh = new Mesh();
                    else
                    {
                        var copy = (Mesh)m_SharedMesh.ShallowCopy();
                        copy.name = m_SharedMesh.name + " Instance";
                        m_SharedMesh = copy;
                    }
                }
                return m_SharedMesh;
            }
            set { m_SharedMesh = value; m_OwnMesh = true; }
        }
        internal override void EngineOnCloned(Component original) { m_OwnMesh = false; }
    }

    // ---------------------------------------------------------------- camera
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);
        /// <summary>
        /// The aspect setter ignores its value, so aspect always follows pixelWidth over
        /// pixelHeight, or 1 when the height is zero. In Unity, setting aspect overrides that ratio
        /// until ResetAspect is called.
        /// </summary>
        public float aspect { get => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; set { } }

        /// <summary>The enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        // orthographic: the view is 2 * orthographicSize high, centred on the camera
        float HalfHeight => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * 10f;
        /// <summary>
        /// In perspective mode the view size is taken at a fixed distance of 10 units, whatever the
        /// point's depth. So WorldToViewportPoint does not shrink distant points toward the centre
        /// as Unity's perspective projection does.
        /// </summary>
        float HalfWidth => HalfHeight * aspect;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            var s = transform.lossyScale;
            local = new Vector3(local.x * s.x, local.y * s.y, local.z * s.z);
            return new Vector3(0.5f + local.x / (2f * HalfWidth), 0.5f + local.y / (2f * HalfHeight), local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(pixelRect.x + p.x * pixelWidth, pixelRect.y + p.y * pixelHeight, p.z);
    }
}
