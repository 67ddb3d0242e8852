// Stand-in for UnityEngine.Light, LightmapData, LightmapSettings, RenderSettings and their enums (Unity engine), written from this project's callers.
using UnityEngine.Rendering;
namespace UnityEngine
{
    public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public partial class Light : Behaviour
    {
    }

    public sealed partial class LightmapData
    {
        public Texture2D lightmapColor;
        public Texture2D lightmapDir;
        public Texture2D shadowMask;
    }

    public sealed partial class LightmapSettings : Object
    {
        static LightmapData[] s_Lightmaps = new LightmapData[0];
        public static LightmapsMode lightmapsMode = LightmapsMode.CombinedDirectional;

        /// <summary>The scene's lightmaps; the array is copied in and out, as in Unity.</summary>
        public static LightmapData[] lightmaps
        {
            get => (LightmapData[])s_Lightmaps.Clone();
            set => s_Lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone();
        }
    }

    /// <summary>The scene's render settings: values are stored and read back.</summary>
    public sealed partial class RenderSettings : Object
    {
        public static bool fog;
        public static FogMode fogMode;
        public static Color fogColor;
        public static float fogDensity;
        public static float fogStartDistance;
        public static float fogEndDistance;
        public static AmbientMode ambientMode;
        public static float ambientIntensity;
        public static SphericalHarmonicsL2 ambientProbe;
        public static Material skybox;
        public static Cubemap customReflection;
        public static DefaultReflectionMode defaultReflectionMode;
        public static int defaultReflectionResolution;
        public static int reflectionBounces;
        public static float reflectionIntensity;
        public static float flareFadeSpeed;
        public static float flareStrength;
        public static float haloStrength;

        static RenderSettings() => ResetDefaults();

        /// <summary>Unity's defaults for a new scene.</summary>
        internal static void ResetDefaults()
        {
            fog = false;
            fogMode = FogMode.ExponentialSquared;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientMode = AmbientMode.Skybox;
            ambientIntensity = 1f;
            ambientProbe = default;
            // A new Unity scene starts with the built-in default skybox material assigned, but
            // here skybox starts as null.
            skybox = null;
            customReflection = null;
            defaultReflectionMode = DefaultReflectionMode.Skybox;
            defaultReflectionResolution = 128;
            reflectionBounces = 1;
            reflectionIntensity = 1f;
            flareFadeSpeed = 3f;
            flareStrength = 1f;
            haloStrength = 0.5f;
        }
    }

    public sealed partial class Cubemap : Texture
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }

    public partial struct SphericalHarmonicsL2
    {
    }
}
