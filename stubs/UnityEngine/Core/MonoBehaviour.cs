// Stand-in for UnityEngine.MonoBehaviour (Unity engine), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, enableSent, started;

        /// <summary>Calls a message method by name (private ones and those of base classes included), as Unity does.</summary>
        internal object SendEngineMessage(string message)
        {
            var type = GetType();
            if (!s_Messages.TryGetValue((type, message), out var m))
            {
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Messages[(type, message)] = m;
            }
            if (m == null)
                return null;
            try
            {
                var result = m.Invoke(this, null);
                // Any message method that returns an IEnumerator is started as a coroutine here,
                // Awake and OnEnable included, whereas Unity documents that Awake and OnEnable
                // cannot act as coroutines.
                if (result is IEnumerator routine && !destroyed)
                    StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return null;
        }

        /// <summary>Awake once, then OnEnable if enabled; run when the object becomes active in the hierarchy.</summary>
        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                SendEngineMessage("Awake");
            }
            if (enabled && !enableSent && !destroyed && gameObject.activeInHierarchy)
            {
                enableSent = true;
                SendEngineMessage("OnEnable");
            }
        }

        internal void Disable()
        {
            if (!enableSent)
                return;
            enableSent = false;
            SendEngineMessage("OnDisable");
        }

        /// <summary>The object became inactive: OnDisable, and its coroutines stop.</summary>
        internal void Deactivate()
        {
            Disable();
            StopAllCoroutines();
        }

        internal void Destroyed()
        {
            Deactivate();
            if (awoken && !destroyed)
                SendEngineMessage("OnDestroy");
            destroyed = true;
            EngineLoop.behaviours.Remove(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(co);
            co.Step(false);
            return co;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(IEnumerator routine) => EngineLoop.coroutines.Find(c => c.owner == this && c.routine == routine)?.Stop();
        public void StopAllCoroutines()
        {
            foreach (var c in EngineLoop.coroutines.ToArray())
                if (c.owner == this)
                    c.Stop();
        }
    }
}
