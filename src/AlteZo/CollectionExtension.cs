/*
 * Extension helpers for collections. They provide ForEach for dictionaries and sequences that
 * quietly ignores null input, an Add that treats a dictionary of lists as a multimap, a
 * null-or-empty test, a ChangeType wrapper that logs failures and returns the default value, and
 * Implode, which joins elements into a string. Implode walks its input through ForEach.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;

namespace AlteZo
{
    public static class CollectionExtension
    {
	/// <summary>
	/// Returns without calling act when the dictionary is null or empty or when act is null.
	/// </summary>
	public static void ForEach<K, V>(this IDictionary<K, V> dict, Action<K, V> act)
        {
            if (dict == null || dict.Count == 0 || act == null)
                return;

            foreach (KeyValuePair<K, V> kv in dict)
            {
                act(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// Returns silently when the sequence or the action is null. A dictionary call picks this
        /// overload or the one above depending on whether the lambda takes one argument or two.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> e, Action<T> act)
        {
            if (e == null || act == null)
                return;

            using (var itr = e.GetEnumerator())
            {
                while (itr.MoveNext())
                {
                    act(itr.Current);
                }
            }
        }

        /// <summary>
        /// 为字典添加元素
        /// 对于 Dictionary<T, List<T>> 类型，为 List 添加元素且自动添加空list
        /// </summary>
        public static void Add<K,V>(this Dictionary<K,List<V>> dict, K k, V v)
        {
            // The first value added under a key creates that key's list, so callers never see a
            // missing list for a key they have added to.
            List<V> list = null;
            if (!dict.TryGetValue(k, out list))
            {
                list = new List<V>();
                dict.Add(k, list);
            }
            list.Add(v);
        }

        /// <summary>
        /// 集合是否为空
        /// </summary>
        public static bool IsNullOrEmpty(this System.Collections.ICollection c)
        {
            return c == null || c.Count == 0;
        }

        /// <summary>
        /// 类型转换
        /// </summary>
        public static T ConvertTo<T>(this object src)
        {
            try
            {
                // A failed conversion, such as "abc" to int, is logged and yields default(T), so a
                // result of 0 or null cannot be told apart from a failure.
                return (T)Convert.ChangeType(src, typeof(T));
            }
            catch(Exception e)
            {
                Logger.LogError("ConvertToException for {0} ---> {1}",src, e.Message);
            }
            return default(T);
        }

        public static string Implode<T>(this IEnumerable<T> e, char seperator)
        {
            StringBuilder sb = new StringBuilder();
            bool isFirstItem = true;
            // The flag puts the separator only between items: [1,2,3] with ',' gives "1,2,3", and
            // an empty sequence gives "".
            e.ForEach(s =>
            {
                if (!isFirstItem)
                    sb.Append(seperator);
                else
                    isFirstItem = false;
                sb.Append(s.ToString());
            });
            return sb.ToString();
        }

        public static string Implode<T>(this IEnumerable<T> e,string seperator = "")
        {
            StringBuilder sb = new StringBuilder();
            // With the default "" the items are simply concatenated; ["a","b"] with "-" gives
            // "a-b".
            bool hasSeperator = !string.IsNullOrEmpty(seperator);
            bool isFirstItem = true;
            e.ForEach(s =>
            {
                if (hasSeperator)
                {
                    if (!isFirstItem)
                        sb.Append(seperator);
                    else
                        isFirstItem = false;
                }
                sb.Append(s.ToString());
            });
            return sb.ToString();
        }
    }
}
