// Stand-in for UnityEngine.RenderTexture (Unity engine), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }

    public partial class RenderTexture : Texture
    {
        internal static readonly List<RenderTexture> s_Free = new List<RenderTexture>();
        int m_Width, m_Height;
        public int depth;
        public RenderTextureFormat format;
        /// <summary>Whether the texture is checked out by GetTemporary and not yet released.</summary>
        internal bool inUse;
        bool m_Released;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        public override int width { get => m_Width; set => m_Width = value; }
        public override int height { get => m_Height; set => m_Height = value; }

        /// <summary>A released temporary of the same size, depth and format if there is one, else a new texture.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            var rt = s_Free.Find(t => t.m_Width == width && t.m_Height == height && t.depth == depthBuffer && t.format == format);
            if (rt != null) s_Free.Remove(rt);
            else rt = new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer " + width + "x" + height };
            rt.inUse = true;
            return rt;
        }

        /// <summary>Frees the texture's memory; IsCreated is false from then on.</summary>
        public void Release() => m_Released = true;
        public bool IsCreated() => !m_Released;

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null || !temp.inUse) return;
            temp.inUse = false;
            s_Free.Add(temp);
        }
    }
}
