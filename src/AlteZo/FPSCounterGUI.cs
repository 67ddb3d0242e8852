/*
 * Displays a frame rate on screen. Update counts frames and, once more than f_UpdateInterval
 * seconds of real time pass, divides the count by the elapsed time and starts again; OnGUI draws
 * the latest value at the top left.
 */
using UnityEngine;

namespace AlteZo
{
    public class FPSCounterGUI : MonoBehaviour
    {

        public float f_UpdateInterval = 0.5f;

        private float f_LastInterval ;
        private int i_Frames ;
        private float f_Fps;

        GUIStyle guiStyle;
        void Start()
        {

            f_LastInterval = Time.realtimeSinceStartup;
            i_Frames = 0;

            guiStyle = new GUIStyle();
            guiStyle.fontSize = 25;
            guiStyle.normal.textColor = Color.yellow;
        }
        void OnGUI()
        {
            GUI.Label(new Rect(10, 10, 200, 40), "FPS: " + f_Fps.ToString("F1"), guiStyle);
        }

        void Update()
        {
            ++i_Frames;

            if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval)
            {

                // Example: 31 frames in 0.52 seconds give 59.6; before the first interval ends,
                // f_Fps stays 0.
                f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);

                i_Frames = 0;

                f_LastInterval = Time.realtimeSinceStartup;
            }
        }
        UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset asset;
    }
}
