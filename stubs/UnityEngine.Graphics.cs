// Stand-in for the Unity engine's mesh, material, camera, collider and texture types (UnityEngine); nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BigGustave;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];

        public Rendering.IndexFormat indexFormat { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set => verts = (Vector3[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])tris.Clone();
            set => tris = (int[])value.Clone();
        }

        // Always worked out from the vertices, so RecalculateBounds has nothing left to do.
        public Bounds bounds => Bounds.Enclosing(verts);

        // This stand-in's meshes hold one index list, so one submesh.
        public int subMeshCount => 1;

        public void SetVertices(List<Vector3> inVertices) => verts = inVertices.ToArray();
        public void SetTriangles(List<int> inTriangles, int submesh) => tris = inTriangles.ToArray();
        public void RecalculateBounds() { }

        // Normals serve only the renderer, and GPU upload only the GPU; this stand-in has neither.
        public void RecalculateNormals() { }
        public void UploadMeshData(bool markNoLongerReadable) { }

        // The meshes' triangles go into one index list, the one form this stand-in's meshes hold.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>();
            var t = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                int offset = v.Count;
                v.AddRange(ci.mesh.verts.Select(p => useMatrices ? ci.transform.MultiplyPoint3x4(p) : p));
                t.AddRange(ci.mesh.tris.Select(i => i + offset));
            }
            verts = v.ToArray();
            tris = t.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            // Returns the shared mesh itself; Unity's mesh getter instead makes the filter its own
            // copy on first read and returns that.
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    public class Renderer : Component
    {
        internal Material assigned, instance;
        internal readonly Dictionary<string, float> block = new Dictionary<string, float>();

        public Material sharedMaterial
        {
            get => instance ?? assigned;
            set { assigned = value; instance = null; }
        }

        // The first read makes this renderer its own copy of the material.
        public Material material
        {
            get
            {
                if (instance == null && assigned != null)
                    instance = new Material(assigned) { name = assigned.name + " (Instance)" };
                return instance;
            }
            set => sharedMaterial = value;
        }

        public Material[] materials => new[] { material };

        // World-space box around the mesh's corners.
        public Bounds bounds
        {
            get
            {
                Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = m.bounds;
                Vector3 e = b.size / 2f;
                var corners = new List<Vector3>();
                for (int i = 0; i < 8; i++)
                    corners.Add(transform.TransformPoint(b.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return Bounds.Enclosing(corners);
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.values.Clear();
            foreach (var kv in block) properties.values[kv.Key] = kv.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block.Clear();
            foreach (var kv in properties.values) block[kv.Key] = kv.Value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader with the requested name; Unity returns null when no shader of
        /// that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public Material(Shader shader) { name = shader.name; }

        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.values) values[kv.Key] = kv.Value;
        }

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = value;
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => values[name] = value;
    }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1 }

    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode { get; set; }
    }

    public class BoxCollider : Component
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels run from the bottom row up, as in Unity; PNG rows run from the top down.
    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        // Apply sends the pixels to the GPU; with none, the pixels above are all there is.
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            PngBuilder png = PngBuilder.Create(width, height, false);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    png.SetPixel(Byte(c.r), Byte(c.g), Byte(c.b), x, height - 1 - y);
                }
            return png.Save();
        }

        internal static Texture2D FromPNG(byte[] data)
        {
            Png png = Png.Open(data);
            var t = new Texture2D(png.Width, png.Height, TextureFormat.RGB24, false);
            for (int y = 0; y < png.Height; y++)
                for (int x = 0; x < png.Width; x++)
                {
                    Pixel p = png.GetPixel(x, png.Height - 1 - y);
                    t.SetPixel(x, y, new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f));
                }
            return t;
        }

        static byte Byte(float f) => (byte)Math.Round(Mathf.Clamp(f, 0f, 1f) * 255f);
    }

    // Loads a file:// URL at once; the coroutine that yields it resumes on the next frame.
    public class WWW
    {
        readonly byte[] bytes;

        public WWW(string url) { bytes = File.ReadAllBytes(new Uri(url).LocalPath); }

        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture => Texture2D.FromPNG(bytes);
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt32 = 1 }
}
