using UnityEngine;

namespace AlteZo
{
    public class ParticleSystemDuration : MonoBehaviour
    {
        public float ParticleDuration;

        /// <summary>
        /// Records the effect's duration and gives it to every particle system of the effect.
        /// </summary>
        public void Bind(float duration)
        {
            ParticleDuration = duration;
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                var main = ps.main;
                main.duration = duration;
            }
        }
    }
}
