/*
 * Keeps one pool of cleared lists for each T, shared by all threads under a single lock. Pop takes
 * the most recently pushed list and grows it if needed. PopLeast instead searches for a pooled
 * list that is already large enough, and makes a new list when none fits.
 */
using System.Collections.Generic;

namespace AlteZo
{
    /// <summary>
    /// Reuses lists: Push clears one and keeps it for the next Pop.
    /// </summary>
    public static class ListPool<T>
    {
        private static readonly List<List<T>> pool = new List<List<T>>();

        public static List<T> Pop()
        {
            return Pop(0);
        }

        public static List<T> Pop(int capacity)
        {
            List<T> list = null;
            lock (pool)
            {
                if (pool.Count > 0)
                {
                    list = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                }
            }
            if (list == null)
                return new List<T>(capacity);
            // For example, a pooled list of capacity 4 popped with 16 is reallocated to 16. A
            // larger pooled list is returned without being shrunk.
            if (list.Capacity < capacity)
                list.Capacity = capacity;
            return list;
        }

        /// <summary>
        /// Prefers a pooled list that already holds at least capacity items, so none grows.
        /// </summary>
        public static List<T> PopLeast(int capacity)
        {
            lock (pool)
            {
                // The search runs from the newest list to the oldest; lists that are too small
                // stay in the pool.
                for (int i = pool.Count - 1; i >= 0; i--)
                {
                    var list = pool[i];
                    if (list.Capacity >= capacity)
                    {
                        pool.RemoveAt(i);
                        return list;
                    }
                }
            }
            return new List<T>(capacity);
        }

        public static void Push(List<T> list)
        {
            if (list == null)
                return;
            // Clear keeps Capacity, so the list's buffer is reused after the next Pop.
            list.Clear();
            lock (pool)
                pool.Add(list);
        }
    }
}
