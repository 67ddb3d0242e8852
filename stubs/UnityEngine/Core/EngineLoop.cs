// Stand-in for Unity's player loop: the host calls RunFrame once a frame (no Unity counterpart type).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
namespace UnityEngine
{
    /// <summary>The engine's frame loop, driven by a host (the player example or a test).</summary>
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly ConcurrentQueue<AsyncOperation> completedOperations = new ConcurrentQueue<AsyncOperation>();

        /// <summary>When set, every frame advances Time by this step instead of the real clock's.</summary>
        public static float? FixedStep { get; set; }

        /// <summary>Raised at the end of Reset, after everything is destroyed, so stand-ins can clear their own state.</summary>
        public static event Action Resetting;

        /// <summary>One frame: Time, finished operations, Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, Destroy queue.</summary>
        public static void RunFrame()
        {
            Time.NextFrame();
            while (completedOperations.TryDequeue(out var op))
                op.RaiseCompleted();
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    mb.SendEngineMessage("Start");
                }
            Send("Update");
            foreach (var co in coroutines.ToArray())
                co.Step();
            Send("LateUpdate");
            GUI.labels.Clear();
            Send("OnGUI");
            foreach (var co in coroutines.ToArray())
                if (co.atEndOfFrame)
                    co.Step();
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                Object.DestroyImmediate(obj);
            }
        }

        static void Send(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled)
                    mb.SendEngineMessage(message);
        }

        /// <summary>The application ends: OnApplicationQuit to every live MonoBehaviour, PlayerPrefs saved, then every object is destroyed.</summary>
        public static void Quit()
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                    mb.SendEngineMessage("OnApplicationQuit");
            Application.isPlaying = false;
            PlayerPrefs.Save();
            DestroyAll();
        }

        /// <summary>Destroys everything and clears the engine's state, for tests.</summary>
        public static void Reset()
        {
            DestroyAll();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            while (completedOperations.TryDequeue(out _)) { }
            FixedStep = null;
            GameObject.activeSceneHandle = 1;
            Time.Reset();
            Application.Reset();
            Debug.unityLogger.logEnabled = true;
            PlayerPrefs.Reload();
            Resetting?.Invoke();
        }

        static void DestroyAll()
        {
            foreach (var go in GameObject.live.ToArray())
                if (go.transform.parent == null)
                    go.DestroyHierarchy();
            GameObject.live.Clear();
        }
    }
}
