using System;
using System.Collections;

namespace AlteZo
{
    /// <summary>
    /// Coroutines run through CoroutineManager that stop together: after Dispose none of them
    /// takes another step.
    /// </summary>
    public class CoroutineGroup : IDisposable
    {
        private bool disposed;

        public void StartCoroutine(IEnumerator routine, bool nextFrame = false)
        {
            if (!disposed)
                CoroutineManager.Instance.StartCoroutineRequestInternal(Guard(routine), nextFrame);
        }

        private IEnumerator Guard(IEnumerator routine)
        {
            while (!disposed && routine.MoveNext())
                yield return routine.Current;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
