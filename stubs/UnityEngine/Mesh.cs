// Stand-in for the Unity engine's meshes and renderers: Mesh keeps its vertex data and submesh
// indices (handed back as copies, as Unity does), MeshFilter.mesh gives each object its own copy of
// a shared mesh, Renderer keeps its materials (material/materials give the object its own copies),
// LineRenderer keeps its positions. Nothing is drawn: the renderer is not rebuilt.
// Unity is not on this machine.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        sealed class SubMesh { public int[] Indices = new int[0]; public MeshTopology Topology; public int BaseVertex; }
        Vector3[] m_Vertices = new Vector3[0];
        Color[] m_Colors = new Color[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0], m_Uv3 = new Vector2[0];
        List<SubMesh> m_SubMeshes = new List<SubMesh> { new SubMesh() };
        public Bounds bounds { get; set; }

        protected internal override void OnCloned()
        {
            var subs = new List<SubMesh>();
            foreach (SubMesh s in m_SubMeshes) subs.Add(new SubMesh { Indices = (int[])s.Indices.Clone(), Topology = s.Topology, BaseVertex = s.BaseVertex });
            m_SubMeshes = subs;
            m_Vertices = (Vector3[])m_Vertices.Clone(); m_Colors = (Color[])m_Colors.Clone();
            m_Uv = (Vector2[])m_Uv.Clone(); m_Uv2 = (Vector2[])m_Uv2.Clone(); m_Uv3 = (Vector2[])m_Uv3.Clone();
        }

        public int vertexCount => m_Vertices.Length;
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                // Any vertex count is accepted here, and the submesh indices are kept even when
                // they point past the new last vertex. Unity refuses a vertex array that is
                // smaller than what the triangles reference and logs an error.
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                int n = m_Vertices.Length;
                if (m_Colors.Length > 0) Array.Resize(ref m_Colors, n);
                if (m_Uv.Length > 0) Array.Resize(ref m_Uv, n);
                if (m_Uv2.Length > 0) Array.Resize(ref m_Uv2, n);
                if (m_Uv3.Length > 0) Array.Resize(ref m_Uv3, n);
            }
        }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = Channel(value, "colors") ?? m_Colors; }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = Channel(value, "uv") ?? m_Uv; }
        public Vector2[] uv2 { get => (Vector2[])m_Uv2.Clone(); set => m_Uv2 = Channel(value, "uv2") ?? m_Uv2; }
        public Vector2[] uv3 { get => (Vector2[])m_Uv3.Clone(); set => m_Uv3 = Channel(value, "uv3") ?? m_Uv3; }
        /// <summary>A vertex channel must be empty or as long as the vertices; otherwise Unity logs an error and keeps the old one.</summary>
        T[] Channel<T>(T[] value, string name)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length == m_Vertices.Length) return (T[])value.Clone();
            Debug.LogError("Mesh." + name + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return null;
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                if (value < 0) { Debug.LogError("Mesh.subMeshCount can't be negative"); return; }
                while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new SubMesh());
            }
        }
        public int[] GetIndices(int submesh, bool applyBaseVertex = true)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) { Debug.LogError("Failed getting indices. Submesh index is out of bounds."); return new int[0]; }
            SubMesh s = m_SubMeshes[submesh];
            var r = (int[])s.Indices.Clone();
            if (applyBaseVertex && s.BaseVertex != 0) for (int i = 0; i < r.Length; i++) r[i] += s.BaseVertex;
            return r;
        }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            indices = indices ?? new int[0];
            foreach (int i in indices)
                if (i < 0 || i + baseVertex >= m_Vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Length + ", VertexCount: " + m_Vertices.Length);
                    return;
                }
            m_SubMeshes[submesh] = new SubMesh { Indices = (int[])indices.Clone(), Topology = topology, BaseVertex = baseVertex };
            if (calculateBounds) RecalculateBounds();
        }
        /// <summary>The triangle indices of all triangle submeshes; setting them makes one triangle submesh.</summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                for (int i = 0; i < m_SubMeshes.Count; i++) if (m_SubMeshes[i].Topology == MeshTopology.Triangles) all.AddRange(GetIndices(i));
                return all.ToArray();
            }
            set
            {
                value = value ?? new int[0];
                if (value.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                subMeshCount = 1;
                SetIndices(value, MeshTopology.Triangles, 0, true, 0);
            }
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Colors = new Color[0];
            m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0]; m_Uv3 = new Vector2[0];
            for (int i = 0; i < m_SubMeshes.Count; i++) m_SubMeshes[i] = new SubMesh();
            bounds = new Bounds();
        }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds(); b.SetMinMax(min, max); bounds = b;
        }
        /// <summary>A hint to the GPU upload; no GPU here.</summary>
        public void MarkDynamic() { }
        /// <summary>Sends the data to the GPU; no GPU here, and the data stays readable.</summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        int m_OwnerId; // instance id of the filter for which m_Mesh is its own copy (a clone gets a new id)
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_OwnerId = 0; } }
        /// <summary>This object's own mesh: a shared mesh is copied on first use; none gives a new empty one.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                else if (m_OwnerId != GetInstanceID()) { Mesh copy = Instantiate(m_Mesh); copy.name = m_Mesh.name + " Instance"; m_Mesh = copy; }
                m_OwnerId = GetInstanceID();
                return m_Mesh;
            }
            set { m_Mesh = value; m_OwnerId = GetInstanceID(); }
        }
    }

    public abstract class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        int m_OwnerId; // instance id of the renderer for which m_Materials are its own copies
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_OwnerId = 0; }
        }
        /// <summary>This object's own copy of its first material (a blank one stands in for the scene's material when none is set).</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                if (m_Materials[0] == null) m_Materials[0] = new Material(Shader.Find("Standard"));
                Own();
                return m_Materials[0];
            }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_OwnerId = GetInstanceID(); }
        }
        public Material[] materials { get { Own(); return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_OwnerId = GetInstanceID(); } }
        void Own()
        {
            if (m_OwnerId == GetInstanceID()) return;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) { Material copy = Instantiate(m_Materials[i]); copy.name = m_Materials[i].name + " (Instance)"; m_Materials[i] = copy; }
            m_OwnerId = GetInstanceID();
        }

        /// <summary>The world-space box around what the renderer draws.</summary>
        public Bounds bounds => WorldBounds();
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
        internal static Bounds Enclose(IEnumerable<Vector3> points)
        {
            bool any = false; var b = new Bounds();
            foreach (Vector3 p in points) { if (!any) { b = new Bounds(p, Vector3.zero); any = true; } else b.Encapsulate(p); }
            return b;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds WorldBounds()
        {
            Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
            if (m == null) return base.WorldBounds();
            Bounds lb = m.bounds;
            Matrix4x4 w = transform.localToWorldMatrix;
            var corners = new List<Vector3>();
            for (int i = 0; i < 8; i++)
                corners.Add(w.MultiplyPoint3x4(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
            return Enclose(corners);
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        /// <summary>
        /// The getter returns the stored Gradient itself, so changing its keys changes this
        /// renderer at once. In Unity the getter returns a copy, and the changed gradient must be
        /// assigned back.
        /// </summary>
        public Gradient colorGradient { get; set; } = new Gradient();
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Mathf.Max(0, value)); }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return m_Positions[index];
        }
        internal override Bounds WorldBounds()
        {
            if (m_Positions.Length == 0) return base.WorldBounds();
            var pts = new List<Vector3>();
            foreach (Vector3 p in m_Positions) pts.Add(useWorldSpace ? p : transform.TransformPoint(p));
            return Enclose(pts);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
}
