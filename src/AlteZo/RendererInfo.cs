/*
 * Serializable record tying a Renderer to a lightmap index and a Vector4 offset-scale.
 */
using System;
using UnityEngine;

namespace AlteZo
{
    [Serializable]
    public struct RendererInfo
    {
        public Renderer renderer;
        public int lightmapIndex;
        public Vector4 lightmapOffsetScale;
    }
}
