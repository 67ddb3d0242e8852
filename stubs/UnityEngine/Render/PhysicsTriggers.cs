// Stand-in for UnityEngine.Physics trigger events (Unity engine), written from this project's callers.
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
    public static partial class Physics
    {
        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
        static GameObject s_Ticker;

        /// <summary>Makes sure a hidden object runs Simulate every frame (again after EngineLoop.Reset).</summary>
        internal static void EnsureTicker()
        {
            if (s_Ticker != null) return;
            s_Ticker = new GameObject("[Physics]");
            Object.DontDestroyOnLoad(s_Ticker);
            s_Ticker.AddComponent<PhysicsTicker>();
        }

        internal static void ResetState()
        {
            s_Touching.Clear();
            queriesHitTriggers = true;
        }

        /// <summary>
        /// One physics step: a trigger collider whose bounds start (stop) overlapping another enabled
        /// collider sends OnTriggerEnter (OnTriggerExit) to the scripts on both objects.
        /// </summary>
        public static void Simulate(float step)
        {
            var all = Object.FindObjectsOfType<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!a.Active || !b.Active || !(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !a.bounds.Intersects(b.bounds)) continue;
                    var pair = s_Touching.Contains((b, a)) ? (b, a) : (a, b);
                    now.Add(pair);
                    if (!s_Touching.Contains(pair)) SendTrigger("OnTriggerEnter", a, b);
                }
            foreach (var pair in s_Touching)
                if (!now.Contains(pair) && pair.Item1 != null && pair.Item2 != null) SendTrigger("OnTriggerExit", pair.Item1, pair.Item2);
            s_Touching.Clear();
            s_Touching.UnionWith(now);
        }

        static void SendTrigger(string message, Collider a, Collider b)
        {
            Send(message, a.gameObject, b);
            Send(message, b.gameObject, a);
        }

        /// <summary>Calls message(Collider) on every script of go, disabled ones included, as Unity does.</summary>
        static void Send(string message, GameObject go, Collider other)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                var m = mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Collider) }, null);
                if (m == null) continue;
                try { m.Invoke(mb, new object[] { other }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    sealed class PhysicsTicker : MonoBehaviour
    {
        void Update() => Physics.Simulate(Time.deltaTime);
    }
}
