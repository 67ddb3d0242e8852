// Stand-in for UnityEngine.ParticleSystem (Unity engine), written from this project's callers.
namespace UnityEngine
{
    public sealed partial class ParticleSystem : Component
    {
        float m_Duration = 5f, m_StartSizeMultiplier = 1f;
        bool m_Loop = true;
        public bool isPlaying { get; private set; }
        /// <summary>Playback position in seconds, moved by Simulate.</summary>
        public float time { get; set; }

        /// <summary>Module view that reads and writes the system's own settings, as Unity's struct modules do.</summary>
        public partial struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public float startSizeMultiplier { get => ps.m_StartSizeMultiplier; set => ps.m_StartSizeMultiplier = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
        }

        public MainModule main => new MainModule(this);

        public void Play() => Play(true);
        public void Stop() => Stop(true);
        public void Play(bool withChildren) => ForEach(withChildren, p => p.isPlaying = true);
        public void Stop(bool withChildren) => ForEach(withChildren, p => { p.isPlaying = false; p.time = 0f; });

        /// <summary>Advances the playback position by t seconds (wrapping when looping) and pauses.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true) => ForEach(withChildren, p =>
        {
            float at = (restart ? 0f : p.time) + t;
            p.time = p.m_Loop && p.m_Duration > 0 ? at % p.m_Duration : Mathf.Min(at, p.m_Duration);
            p.isPlaying = false;
        });

        void ForEach(bool withChildren, System.Action<ParticleSystem> act)
        {
            if (!withChildren) { act(this); return; }
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
        }
    }
}
