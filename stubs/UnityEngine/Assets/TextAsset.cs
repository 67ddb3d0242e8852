// Stand-in for UnityEngine.TextAsset, Font and AudioClip (Unity engine), written from this project's callers.
using System.Text;
namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; name = ""; }
        public byte[] bytes => data;
        /// <summary>The bytes as UTF-8, without a byte-order mark.</summary>
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
    }

    public partial class Font : Object
    {
        public Material material { get; set; }
        public Font() { name = ""; }
        public Font(string name) { this.name = name; }
    }

    public enum AudioType
    {
        UNKNOWN = 0,
        MPEG = 13,
        OGGVORBIS = 14,
        WAV = 20,
    }

    public sealed partial class AudioClip : Object { }
}
