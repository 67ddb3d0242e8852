// Stand-in for UnityEngine.Renderer, MeshRenderer, ParticleSystemRenderer and TrailRenderer (Unity engine), written from this project's callers.
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        Material[] m_Instances = new Material[0];
        public bool enabled = true;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);
        public int sortingOrder;
        public bool isPartOfStaticBatch { get; internal set; }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                var mats = sharedMaterials;
                if (mats.Length == 0) mats = new Material[1];
                mats[0] = value;
                m_Materials = mats;
            }
        }

        /// <summary>Like Unity: the first use copies each shared material into an instance owned by this renderer.</summary>
        public Material[] materials
        {
            get
            {
                var mats = sharedMaterials;
                var inst = new Material[mats.Length];
                for (int i = 0; i < mats.Length; i++)
                {
                    bool own = i < m_Instances.Length && m_Instances[i] != null && ReferenceEquals(m_Instances[i], mats[i]);
                    inst[i] = own || mats[i] == null ? mats[i] : new Material(mats[i]) { name = mats[i].name + " (Instance)" };
                }
                m_Materials = inst;
                m_Instances = (Material[])inst.Clone();
                return sharedMaterials;
            }
            set { sharedMaterials = value; m_Instances = sharedMaterials; }
        }

        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; m_Instances = sharedMaterials; }
        }

        /// <summary>World-space box of the renderer's local bounds.</summary>
        public Bounds bounds => Physics.WorldBounds(transform, LocalBounds());

        internal virtual Bounds LocalBounds()
        {
            var filter = GetComponent<MeshFilter>();
            return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    public partial class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public Mesh mesh;
        public Material trailMaterial;

        /// <summary>
        /// Bounds here come only from the render mesh. Unity's particle renderer bounds enclose the
        /// live particles instead.
        /// </summary>
        internal override Bounds LocalBounds() => mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    public partial class TrailRenderer : Renderer
    {
        /// <summary>Trail points in world space, added by AddPosition.</summary>
        Vector3[] m_Positions = new Vector3[0];
        public int positionCount => m_Positions.Length;
        public Vector3 GetPosition(int index) => m_Positions[index];

        /// <summary>
        /// Points are added only by this call. Unity's trail also adds points as the object moves
        /// and drops them once they exceed the trail time.
        /// </summary>
        public void AddPosition(Vector3 position)
        {
            var p = new Vector3[m_Positions.Length + 1];
            m_Positions.CopyTo(p, 0);
            p[p.Length - 1] = position;
            m_Positions = p;
        }

        /// <summary>Removes every point of the trail.</summary>
        public void Clear() => m_Positions = new Vector3[0];
    }
}
