// Stand-in for UnityEngine.Object (Unity engine), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine
{
    public partial class Object
    {
        /// <summary>True once destroyed: the object then compares equal to null.</summary>
        internal bool destroyed;
        internal string m_Name;
        /// <summary>A component's name is its GameObject's name.</summary>
        public string name
        {
            get => this is Component c && c.gameObject != null ? c.gameObject.m_Name : m_Name;
            set { if (this is Component c && c.gameObject != null) c.gameObject.m_Name = value; else m_Name = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        internal Object MemberwiseCopy() => (Object)MemberwiseClone();
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static Object Instantiate(Object original) => Clone.Copy(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Clone.Copy(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone.Copy(original, parent, instantiateInWorldSpace, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone.Copy(original, null, true, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone.Copy(original, parent, true, (position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !EngineLoop.destroyQueue.Contains(obj))
                EngineLoop.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
                return;
            if (obj is GameObject go)
                go.DestroyHierarchy();
            else if (obj is Transform t)
                Debug.LogError("Destroying the transform component is not permitted: destroy the GameObject instead.");
            else if (obj is Component c)
                c.gameObject.RemoveComponent(c);
            else
                obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its root here, while Unity logs a warning and leaves a non-root
            // object unmarked.
            if (go != null)
                go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in GameObject.live)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T g)
                    list.Add(g);
                foreach (var c in go.components)
                    if (c is T t && (!(c is Behaviour b) || b.enabled))
                        list.Add(t);
            }
            return list.ToArray();
        }
    }
}
