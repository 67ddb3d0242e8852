// Stand-in for UnityEngine.Time (Unity engine), written from this project's callers.
using System.Diagnostics;
namespace UnityEngine
{
    /// <summary>Frame times from the real clock, advanced by EngineLoop.RunFrame (EngineLoop.FixedStep fixes the step).</summary>
    public static partial class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastFrame = -1;
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// The cap is fixed at a third of a second here, while Unity's Time.maximumDeltaTime has
        /// the same default but can be set.
        /// </summary>
        const float maximumDeltaTime = 1f / 3f;

        internal static void NextFrame()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            float step = EngineLoop.FixedStep ?? (s_LastFrame < 0 ? 0.02f : Mathf.Min((float)(now - s_LastFrame), maximumDeltaTime));
            s_LastFrame = now;
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            s_LastFrame = -1;
            time = deltaTime = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
