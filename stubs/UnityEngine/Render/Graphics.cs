// Stand-in for UnityEngine.Graphics, GL and StaticBatchingUtility (Unity engine), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine
{
    public static partial class Graphics
    {
        /// <summary>One Blit call: nothing is drawn, the call is recorded.</summary>
        public struct BlitRecord
        {
            public Texture source;
            public RenderTexture dest;
            public Material material;
            public int pass;
        }

        /// <summary>Every Blit so far, oldest first (the stand-in's record; clear it freely).</summary>
        public static readonly List<BlitRecord> blits = new List<BlitRecord>();

        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null, -1);

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            blits.Add(new BlitRecord { source = source, dest = dest, material = mat, pass = pass });
        }
    }

    public sealed partial class GL
    {
        /// <summary>The last Clear call (the stand-in's record): depth, colour flags and the colour.</summary>
        public static (bool clearDepth, bool clearColor, Color backgroundColor)? lastClear;

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            lastClear = (clearDepth, clearColor, backgroundColor);
        }
    }

    public sealed partial class StaticBatchingUtility
    {
        /// <summary>Roots passed to Combine, oldest first (the stand-in's record).</summary>
        public static readonly List<GameObject> combinedRoots = new List<GameObject>();

        /// <summary>Marks the mesh renderers under root as static-batched.</summary>
        public static void Combine(GameObject staticBatchRoot)
        {
            var gos = new List<GameObject>();
            foreach (var r in staticBatchRoot.GetComponentsInChildren<MeshRenderer>()) gos.Add(r.gameObject);
            Combine(gos.ToArray(), staticBatchRoot);
        }

        /// <summary>Marks the mesh renderers of the given objects as static-batched under root.</summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
            combinedRoots.Add(staticBatchRoot);
            foreach (var go in gos)
            {
                var r = go.GetComponent<MeshRenderer>();
                var f = go.GetComponent<MeshFilter>();
                if (r != null && f != null && f.sharedMesh != null) r.isPartOfStaticBatch = true;
            }
        }
    }
}
