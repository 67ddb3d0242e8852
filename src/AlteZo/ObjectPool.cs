using System.Collections.Generic;

namespace AlteZo
{
    /// <summary>
    /// Reuses pooled objects: Push disposes one and keeps it, Pop revives it or makes a new one.
    /// </summary>
    internal static class ObjectPool<T> where T : class, IPool, new()
    {
        private static readonly Stack<T> pool = new Stack<T>();

        public static T Pop()
        {
            T obj = null;
            lock (pool)
            {
                if (pool.Count > 0)
                    obj = pool.Pop();
            }
            if (obj == null)
                return new T();
            obj.Revive();
            return obj;
        }

        public static void Push(T obj)
        {
            if (obj == null)
                return;
            obj.Dispose();
            lock (pool)
                pool.Push(obj);
        }
    }
}
