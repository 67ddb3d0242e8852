using UnityEngine;

namespace AlteZo
{
    public class ParticleSystemDuration : MonoBehaviour
    {
        public float ParticleDuration;

        public void Bind(float t)
        {

        }
    }
}
