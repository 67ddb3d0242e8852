// Stand-in for UnityEngine.Events (UnityEvent, UnityAction; Unity engine), written from this project's callers.
using System;
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// Runtime listeners, in order, as one multicast delegate: Invoke calls the listeners present when it starts, and
    /// Instantiate does not copy them (as Unity copies only persistent listeners).
    /// </summary>
    [Serializable]
    public abstract partial class UnityEventBase
    {
        protected Delegate m_Calls;
        protected void Add(Delegate d) { m_Calls = Delegate.Combine(m_Calls, d); }
        protected void Remove(Delegate d) { m_Calls = Delegate.RemoveAll(m_Calls, d); }
        public void RemoveAllListeners() { m_Calls = null; }
        /// <summary>
        /// Always 0 in this stub, which has no persistent listeners; Unity returns the number of
        /// listeners set up in the Inspector.
        /// </summary>
        public int GetPersistentEventCount() { return 0; }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { ((UnityAction)m_Calls)?.Invoke(); }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { ((UnityAction<T0>)m_Calls)?.Invoke(arg0); }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { ((UnityAction<T0, T1>)m_Calls)?.Invoke(arg0, arg1); }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { ((UnityAction<T0, T1, T2>)m_Calls)?.Invoke(arg0, arg1, arg2); }
    }
}
