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
        /// Runs the first step now, as StartCoroutine does; with nextFrame the routine starts on
        /// the next frame.
        /// </summary>
        public Coroutine StartCoroutineRequestInternal(IEnumerator routine, bool nextFrame)
        {
            return StartCoroutine(nextFrame ? NextFrame(routine) : routine);
        }

        private static IEnumerator NextFrame(IEnumerator routine)
        {
            yield return null;
            yield return routine;
        }
    }
}
