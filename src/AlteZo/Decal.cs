/*
 * Reshapes a decal's mesh so it follows the ground beneath it. Adapt reads the mesh vertices,
 * raycasts straight down onto a height MeshCollider at each vertex's world x/z, and writes the
 * result back into the vertex's local z, keeping the mesh's original relief on top. The first call
 * saves the original local z values in ys, so later calls rebuild from those values rather than
 * from vertices that were already adapted. When AppConst._isDecalUp is set, the collider is kept
 * and Update re-adapts the decal every frame; otherwise the collider is cleared after one pass.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AlteZo
{
    class Decal : MonoBehaviour
    {
        public GameObject heightGo;
        public MeshCollider heightcollider;
        /// <summary>
        /// Holds the original local z of each vertex from the first Adapt, indexed like the mesh
        /// vertices. It is never reallocated, so the mesh must keep the same vertex count.
        /// </summary>
        private float[] ys;
        private float lowestY;
        private int lowestIndex;
        /// <summary>
        /// With keepCollider true, the argument is ignored and the stored heightcollider is reused,
        /// which is how Update calls this method.
        /// </summary>
        public void Adapt(MeshCollider collider, bool keepCollider = false)
        {
            if (!keepCollider)
            {
                heightcollider = collider;
            }
            if(heightcollider == null)
            {
                return;
            }
            Mesh mesh = null;
            // In Mesh render mode the particle system's mesh is adapted; otherwise the
            // MeshFilter's mesh is.
            ParticleSystemRenderer particleSystemRenderer = this.GetComponent<ParticleSystemRenderer>();
            if (particleSystemRenderer != null && particleSystemRenderer.renderMode == ParticleSystemRenderMode.Mesh)
            {
                mesh = particleSystemRenderer.mesh;
            }
            else
            {
                mesh = this.GetComponent<MeshFilter>().mesh;
            }

            if(mesh == null)
            {
                return;
            }

            // GetVertices and SetVertices need a CPU-readable mesh, so an unreadable mesh is left
            // as it is.
            if (!mesh.isReadable)
                return;

            int vertCount = mesh.vertexCount;
            List<Vector3> verts = ListPool<Vector3>.PopLeast(vertCount);
            mesh.GetVertices(verts);

            List<Vector3> adapted = ListPool<Vector3>.PopLeast(vertCount);
            adapted.Clear();

            bool isFirst = false;
            if (ys == null)
            {
                isFirst = true;
                ys = new float[vertCount];
            }
            if (isFirst)
            {
                for (int i = 0; i < verts.Count; i++)
                {
                    var y = verts[i].z;

                    // lowestY starts at the first vertex, so the minimum search works whatever the
                    // sign of z.
                    if (i == 0)
                    {
                        lowestY = y;
                    }
                    if (y < lowestY)
                    {
                        lowestY = y;
                        lowestIndex = i;
                    }
                    ys[i] = y;
                }
            }
            Matrix4x4 matrix = new Matrix4x4();
            // Scale is fixed at one, so the transform's scale plays no part here; the particle
            // start size multiplier is applied separately through unitSize.
            matrix.SetTRS(this.transform.position, this.transform.rotation, new Vector3(1, 1, 1));
            Matrix4x4 matrixInverse = matrix.inverse;
            float unitSize = this.GetComponent<ParticleSystem>().main.startSizeMultiplier;
            for (var i = 0; i < verts.Count; i++)
            {
                var vert = verts[i];

                //先转换为世界坐标
                Vector3 worldPos = matrix.MultiplyPoint(vert);
                worldPos.y = this.GetHeight(worldPos.x, worldPos.z) + 0.1f;
                Vector3 modelPos = matrixInverse.MultiplyPoint(worldPos);
                // The new local z is the ground depth plus the vertex's height above the lowest
                // original vertex, divided by unitSize. For example, ys[i]=0.5, lowestY=0.2,
                // unitSize=2 and modelPos.z=1 give (1+0.3*2)/2 = 0.8.
                adapted.Add(new Vector3(vert.x, vert.y, (modelPos.z + (ys[i] - lowestY) * unitSize) / unitSize));
            }
            mesh.SetVertices(adapted);
            // Clearing the collider here stops Update from re-adapting this decal.
            if (!AppConst._isDecalUp)
            {
                heightcollider = null;
            }
            ListPool<Vector3>.Push(verts);
            ListPool<Vector3>.Push(adapted);
        }

        float GetHeight(float x, float z)
        {
            if(heightcollider == null)
            {
                heightcollider = heightGo.GetComponent<MeshCollider>();
            }
            if (heightcollider != null)
            {
                Bounds GroundBounds = heightcollider.bounds;

                float GroundY = GroundBounds.max.y;
                // The ray starts 10 units above the collider's top and is long enough (the
                // collider's height plus 20) to reach below its bottom, so it finds any surface at
                // this x/z. A miss returns 0.
                Ray TestRay = new Ray(new Vector3(x, GroundY + 10.0f, z), new Vector3(0, -1, 0));
                RaycastHit HitPoint;
                if (heightcollider.Raycast(TestRay, out HitPoint, GroundBounds.size.y + 20.0f))
                {
                    return HitPoint.point.y;
                }
                return 0.0f;
            }
            return 0.0f;
        }


        void Update()
        {
            if (!AppConst._isDecalUp)
            { return; }
            if (heightcollider != null)
            {
                Adapt(null,true);
            }
        }
    }

}
