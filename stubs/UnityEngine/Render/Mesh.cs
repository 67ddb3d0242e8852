// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine
{
    public sealed partial class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        public bool isReadable { get; internal set; } = true;
        public Bounds bounds { get; set; }
        public int vertexCount => m_Vertices.Length;

        /// <summary>Setting the vertices recalculates the bounds, as in Unity.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            // The indices are stored without any check here. Unity rejects triangles that
            // reference vertices outside the vertex count.
            set => m_Triangles = (int[])value.Clone();
        }

        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(m_Vertices);
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        internal Mesh Copy(string newName) => new Mesh { name = newName, m_Vertices = m_Vertices, m_Triangles = m_Triangles, bounds = bounds, isReadable = isReadable };
    }

    public sealed partial class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Owned;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set { m_Mesh = value; m_Owned = false; }
        }

        /// <summary>Like Unity: the first use copies the shared mesh into an instance owned by this filter.</summary>
        public Mesh mesh
        {
            get
            {
                // If no mesh is assigned, this returns null. Unity instead creates a new mesh and
                // assigns it to the filter.
                if (m_Mesh != null && !m_Owned) { m_Mesh = m_Mesh.Copy(m_Mesh.name + " Instance"); m_Owned = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }
}
