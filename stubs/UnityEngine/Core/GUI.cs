// Stand-in for UnityEngine.GUI (Unity engine), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine
{
    /// <summary>Immediate-mode GUI: nothing is drawn; the labels of the last OnGUI pass are recorded.</summary>
    public partial class GUI
    {
        /// <summary>Labels drawn in the last OnGUI pass, in order (cleared when a pass starts).</summary>
        public static readonly List<(Rect position, string text, GUIStyle style)> labels = new List<(Rect, string, GUIStyle)>();

        public static void Label(Rect position, string text, GUIStyle style) => labels.Add((position, text, style));
    }
}
