using System.Collections.Generic;

namespace AlteZo
{
    /// <summary>
    /// Reuses hash sets: Push clears one and keeps it for the next Pop.
    /// </summary>
    public static class HashSetPool<T>
    {
        private static readonly Stack<HashSet<T>> pool = new Stack<HashSet<T>>();

        public static HashSet<T> Pop(int capacity)
        {
            HashSet<T> set;
            lock (pool)
                set = pool.Count > 0 ? pool.Pop() : null;
            if (set == null)
                return new HashSet<T>(capacity);
            set.EnsureCapacity(capacity);
            return set;
        }

        public static void Push(HashSet<T> set)
        {
            if (set == null)
                return;
            set.Clear();
            lock (pool)
                pool.Push(set);
        }
    }
}
