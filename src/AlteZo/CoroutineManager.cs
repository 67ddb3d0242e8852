using System.Collections;
using UnityEngine;

namespace AlteZo
{
    /// <summary>
    /// The component (added by Boot) that runs coroutines for code that is not a MonoBehaviour.
    /// </summary>
    public class CoroutineManager : MonoBehaviour
    {
        public static CoroutineManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        /// <summary>
        /// immediate runs the first step now, as StartCoroutine does; otherwise the routine
        /// starts on the next frame.
        /// </summary>
        public Coroutine StartCoroutineRequestInternal(IEnumerator routine, bool immediate)
        {
            return StartCoroutine(immediate ? routine : NextFrame(routine));
        }

        private static IEnumerator NextFrame(IEnumerator routine)
        {
            yield return null;
            yield return routine;
        }
    }
}
