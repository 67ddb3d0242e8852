// Stand-in for UnityEngine.Material and Shader (Unity engine), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine
{
    public partial class Material : Object
    {
        /// <summary>Property values: float, Vector4 (colours too), Matrix4x4 or Texture.</summary>
        internal Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int passCount => shader != null ? shader.passCount : 0;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            props = new Dictionary<string, object>(source.props);
            name = source.name;
        }

        /// <summary>True when the shader declares the property or the material has a value for it.</summary>
        public bool HasProperty(string name) => props.ContainsKey(name) || shader != null && shader.properties.Contains(name);

        T Get<T>(string name) => props.TryGetValue(name, out object v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetInt(string name, int value) => props[name] = (float)value;
        public int GetInt(string name) => (int)Get<float>(name);
        public void SetColor(string name, Color value) => props[name] = new Vector4(value.r, value.g, value.b, value.a);
        public Color GetColor(string name)
        {
            var v = Get<Vector4>(name);
            return new Color(v.x, v.y, v.z, v.w);
        }
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(name);
        public void SetMatrix(string name, Matrix4x4 value) => props[name] = value;
        public Matrix4x4 GetMatrix(string name) => Get<Matrix4x4>(name);
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
    }

    public sealed partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        static readonly string[] builtin = { "UI/Default", "Sprites/Default", "Standard" };
        /// <summary>Property names the shader declares (gathered from the materials that use it).</summary>
        internal readonly HashSet<string> properties = new HashSet<string>();
        public int passCount { get; internal set; } = 1;

        static Shader() { EngineLoop.Resetting += known.Clear; }

        /// <summary>A built-in shader or one that a loaded asset has named; null for any other name.</summary>
        public static Shader Find(string name)
        {
            if (name != null && !known.ContainsKey(name) && System.Array.IndexOf(builtin, name) >= 0)
                Get(name);
            return name != null && known.TryGetValue(name, out Shader s) ? s : null;
        }

        internal static Shader Get(string name)
        {
            if (!known.TryGetValue(name, out Shader s))
                known[name] = s = new Shader { name = name };
            return s;
        }
    }
}
