// Stand-in for UnityEngine.AsyncOperation (Unity engine), written from this project's callers.
using System;
namespace UnityEngine
{
    /// <summary>Base of the asynchronous requests: a deriving request calls Complete() (from any thread) when it has finished.</summary>
    public partial class AsyncOperation : YieldInstruction
    {
        volatile bool m_Done;
        Action<AsyncOperation> m_Completed;
        public bool isDone => m_Done;
        public float progress { get; protected internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Raised on the frame loop once done; a handler added after that runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                lock (this)
                {
                    if (!m_Done)
                    {
                        m_Completed += value;
                        return;
                    }
                }
                value(this);
            }
            remove { lock (this) m_Completed -= value; }
        }

        protected internal void Complete()
        {
            if (m_Done)
                return;
            progress = 1f;
            lock (this)
                m_Done = true;
            EngineLoop.completedOperations.Enqueue(this);
        }

        internal void RaiseCompleted()
        {
            Action<AsyncOperation> handlers;
            lock (this)
            {
                handlers = m_Completed;
                m_Completed = null;
            }
            handlers?.Invoke(this);
        }
    }
}
