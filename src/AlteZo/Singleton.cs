using System;
using System.Threading;

namespace AlteZo
{
    /// <summary>
    /// Lazily created, process-wide instance of T; worker threads may reach it too.
    /// </summary>
    public class Singleton<T> : IDisposable where T : class, new()
    {
        private static T instance;
        private static readonly object locker = new object();

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                            instance = new T();
                    }
                }
                return instance;
            }
        }

        public static bool HasInstance()
        {
            return instance != null;
        }

        /// <summary>
        /// Disposes the instance, if any, and forgets it, so the next Instance makes a new one.
        /// </summary>
        public static void DestroyInstance()
        {
            T inst = instance;
            if (inst == null)
                return;
            try
            {
                (inst as IDisposable)?.Dispose();
            }
            finally
            {
                Interlocked.CompareExchange(ref instance, null, inst);
                GC.SuppressFinalize(inst);
            }
        }

        /// <summary>
        /// Overrides call this last; it forgets the instance and cancels its finalizer.
        /// </summary>
        public virtual void Dispose()
        {
            Interlocked.CompareExchange(ref instance, null, this as T);
            GC.SuppressFinalize(this);
        }
    }
}
