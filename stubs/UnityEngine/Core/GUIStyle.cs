// Stand-in for UnityEngine.GUIStyle and GUIStyleState (Unity engine), written from this project's callers.
namespace UnityEngine
{
    public partial class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public partial class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
    }
}
