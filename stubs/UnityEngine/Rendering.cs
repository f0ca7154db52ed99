// Stands in for Unity's rendering assets and components (Renderer, Mesh, Material, Shader, textures, TextMesh, Font, Light): they keep their data; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB565 = 7 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FontStyle { Normal, Bold }
    public enum TextAlignment { Left, Center, Right }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum LightType { Directional = 1, Point = 2 }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader here, made and cached on first use, so the result is never null;
        /// Unity's Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!found.TryGetValue(name, out s) || s == null)
            {
                s = new Shader { name = name };
                found[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Shader shader;
        internal Renderer owner;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, object> p in source.values)
                values[p.Key] = p.Value;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        private T Get<T>(string propertyName, T fallback)
        {
            object v;
            return values.TryGetValue(propertyName, out v) && v is T ? (T)v : fallback;
        }

        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetColor(string propertyName, Color value) { values[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTexture(string propertyName, Texture value) { values[propertyName] = value; }
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;
        protected int w;
        protected int h;

        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public class Texture2D : Texture
    {

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        /// <summary>
        /// The format and the mipmap flag are ignored here; Unity keeps the format and gives the
        /// texture a mip chain when mipmap is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; }

        // Takes the size from a PNG or JPEG header; false if the bytes are neither.
        public bool LoadImage(byte[] data)
        {
            int width, height;
            if (data == null || !ImageSize(data, out width, out height))
                return false;
            w = width;
            h = height;
            return true;
        }

        private static bool ImageSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
                return false;
            // JPEG: walk the segments to the first start-of-frame marker.
            int i = 2;
            while (i + 9 < d.Length && d[i] == 0xFF)
            {
                int marker = d[i + 1];
                int length = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (d[i + 5] << 8) | d[i + 6];
                    width = (d[i + 7] << 8) | d[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        // Uploads the pixels to the graphics card: headless, there is none to upload to.
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public int depth;

        public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }

        // Frees the texture's graphics memory: headless, it has none.
        public void Release() { }
    }

    public class Font : Object { public Material material; }

    public class Mesh : Object
    {
        /// <summary>
        /// Unity exposes vertices, normals, uv and triangles as properties that copy the array when
        /// read or written; here they are plain fields, so changing an element of an array that was
        /// read changes the mesh itself.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        /// <summary>
        /// Setting triangles here leaves bounds as they were until RecalculateBounds is called;
        /// Unity recomputes the bounds when triangles are assigned.
        /// </summary>
        public Bounds bounds;

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices)
                b.Encapsulate(v);
            bounds = b;
        }

        // Each vertex gets the normalised sum of the normals of the triangles around it.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
                n[i] = n[i].normalized;
            normals = n;
        }

        // Reorders for the vertex cache on a graphics card; headless, the data stays as it is.
        public void Optimize() { }
    }

    public class MeshFilter : Component
    {
        // The game only hands meshes in, so both names share one mesh (Unity copies a shared mesh when mesh is first read).
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool castShadows = true;
        public bool receiveShadows = true;
        private Material[] shared = new Material[0];

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // As in Unity, reading materials gives this renderer its own copies of the shared ones.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++)
                {
                    if (shared[i] != null && shared[i].owner != this)
                        shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)", owner = this };
                }
                return (Material[])shared.Clone();
            }
            set
            {
                sharedMaterials = value;
                foreach (Material m in shared)
                {
                    if (m != null)
                        m.owner = this;
                }
            }
        }

        public Material material
        {
            get
            {
                Material[] m = materials;
                return m.Length > 0 ? m[0] : null;
            }
            set { materials = new[] { value }; }
        }

        // World-space box of the mesh (from a MeshFilter beside it), else a point at the transform.
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                    return new Bounds(transform.position, Vector3.zero);
                Bounds local = filter.sharedMesh.bounds;
                return Physics.WorldBounds(transform, local.center, local.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float characterSize = 1f;
        public float lineSpacing = 1f;
        public float offsetZ;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public Color color = Color.white;
        public bool richText = true;

        // The texts of the text meshes on active objects, for the host's screen print.
        public static List<string> HostTexts()
        {
            List<string> list = new List<string>();
            foreach (Object o in FindObjectsOfType(typeof(TextMesh)))
            {
                TextMesh t = (TextMesh)o;
                if (t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text))
                    list.Add(t.text);
            }
            return list;
        }
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
    }
}
