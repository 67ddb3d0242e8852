/*
 * Records which lightmap each baked MeshRenderer under a chunk uses, and reapplies that data,
 * optionally shifted by an offset, so the chunk's lightmaps can sit later in the global lightmap
 * array. GenerateLightmapInfo captures the data from the current bake, and Awake reapplies it with
 * no offset.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;

namespace AlteZo
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    internal class SceneChunk : MonoBehaviour
    {
        public RendererInfo[] m_RendererInfo;

        private void Awake()
        {
            ApplyRendererInfo(0);
        }

        public void ApplyRendererInfo(int lightmapOffsetIndex = 0)
        {
            if (m_RendererInfo == null || m_RendererInfo.Length == 0)
            {
                return;
            }

            for (int i = 0; i < m_RendererInfo.Length; i++)
            {
                var info = m_RendererInfo[i];
                // For example, a renderer baked with index 2 and given an offset of 5 is set to 7.
                info.renderer.lightmapIndex = info.lightmapIndex + lightmapOffsetIndex;
                // Renderers that are part of a static batch keep their current scale/offset.
                if (!info.renderer.isPartOfStaticBatch)
                {
                    info.renderer.lightmapScaleOffset = info.lightmapOffsetScale;
                }
            }
        }

        public void GenerateLightmapInfo(GameObject root)
        {
            var rendererInfos = ListPool<RendererInfo>.Pop();
            GenerateLightmapInfo(root, rendererInfos);
            m_RendererInfo = rendererInfos.ToArray();
            ListPool<RendererInfo>.Push(rendererInfos);
        }

        private void GenerateLightmapInfo(GameObject root, List<RendererInfo> rendererInfos)
        {
            var renderers = ListPool<MeshRenderer>.Pop();
            // This overload skips inactive objects.
            root.GetComponentsInChildren<MeshRenderer>(renderers);
            foreach (var renderer in renderers)
            {
                // Index -1 marks a renderer that has no lightmap.
                if (renderer.lightmapIndex == -1)
                    continue;

                var info = new RendererInfo();
                info.renderer = renderer;
                info.lightmapOffsetScale = renderer.lightmapScaleOffset;
                info.lightmapIndex = renderer.lightmapIndex;
                rendererInfos.Add(info);
            }

            ListPool<MeshRenderer>.Push(renderers);
        }

        public void Dispose()
        {
        }

        
    }
}
