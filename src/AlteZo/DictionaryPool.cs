/*
 * Keeps one stack of cleared dictionaries for each K,V pair, shared by all threads. The lock
 * covers only the stack, so clearing a dictionary and growing its capacity happen outside it.
 */
using System.Collections.Generic;

namespace AlteZo
{
    /// <summary>
    /// Reuses dictionaries: Push clears one and keeps it for the next Pop.
    /// </summary>
    public static class DictionaryPool<K, V>
    {
        private static readonly Stack<Dictionary<K, V>> pool = new Stack<Dictionary<K, V>>();

        public static Dictionary<K, V> Pop()
        {
            return Pop(0);
        }

        public static Dictionary<K, V> Pop(int capacity)
        {
            Dictionary<K, V> dict;
            lock (pool)
                dict = pool.Count > 0 ? pool.Pop() : null;
            if (dict == null)
                return new Dictionary<K, V>(capacity);
            // EnsureCapacity only grows a dictionary, so Pop(0) returns a pooled dictionary at
            // whatever size it already has.
            dict.EnsureCapacity(capacity);
            return dict;
        }

        public static void Push(Dictionary<K, V> dict)
        {
            if (dict == null)
                return;
            dict.Clear();
            lock (pool)
                pool.Push(dict);
        }
    }
}
