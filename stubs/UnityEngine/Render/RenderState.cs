// Stand-in for the engine's per-run rendering and physics state (no Unity counterpart type): cleared by EngineLoop.Reset.
using System.Runtime.CompilerServices;
namespace UnityEngine
{
    static class RenderState
    {
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Init() => EngineLoop.Resetting += Reset;

        static void Reset()
        {
            RenderSettings.ResetDefaults();
            LightmapSettings.lightmaps = null;
            LightmapSettings.lightmapsMode = LightmapsMode.CombinedDirectional;
            Graphics.blits.Clear();
            GL.lastClear = null;
            GUI.labels.Clear();
            StaticBatchingUtility.combinedRoots.Clear();
            RenderTexture.s_Free.Clear();
            Physics.ResetState();
        }
    }
}
