// Stand-in for UnityEngine.GameObject (Unity engine), written from this project's callers.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        /// <summary>Every live GameObject (scene objects and assets), in creation order.</summary>
        internal static readonly List<GameObject> live = new List<GameObject>();
        /// <summary>Scene handle given to new objects; SceneManagement sets it.</summary>
        internal static int activeSceneHandle = 1;
        internal int sceneHandle;
        internal bool dontDestroyOnLoad;
        /// <summary>Set on the root of a loaded prefab: the hierarchy is an asset, not in a scene, and gets no messages.</summary>
        internal bool isAsset;
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform)) { }
        public GameObject(string name, params Type[] components) : this(name, typeof(Transform))
        {
            foreach (var t in components)
                AddComponent(t);
        }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            sceneHandle = activeSceneHandle;
            live.Add(this);
            transform = (Transform)Activator.CreateInstance(transformType, true);
            transform.gameObject = this;
            components.Add(transform);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted and compared as plain text in this stub; Unity throws when a tag
        /// that is not defined in its tag manager is assigned and reports an error when one is
        /// passed to CompareTag.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && !destroyed && (transform.parent != null ? transform.parent.gameObject.activeInHierarchy : !isAsset);

        /// <summary>Finds an active scene object by name, or by a '/'-path ("/Root/Child" starts at a root).</summary>
        public static GameObject Find(string name)
        {
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in live.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != first || name.StartsWith("/") && go.transform.parent != null)
                    continue;
                var t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }

        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (was != activeInHierarchy)
                ActivationChanged(!was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null)
                        AddComponent(t);
            if (typeof(Transform).IsAssignableFrom(type))
                return transform.GetType() == type ? transform : ReplaceTransform(type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineLoop.behaviours.Add(mb);
                if (activeInHierarchy)
                    mb.Activate();
            }
            return c;
        }

        /// <summary>Turns the Transform into a subclass (e.g. RectTransform), keeping its place and children.</summary>
        Transform ReplaceTransform(Type type)
        {
            var old = transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.gameObject = this;
            t.TakePlaceOf(old);
            components[components.IndexOf(old)] = t;
            transform = t;
            old.destroyed = true;
            return t;
        }

        /// <summary>Sends Awake/OnEnable (or OnDisable) down the hierarchy when activeInHierarchy changes.</summary>
        internal void ActivationChanged(bool active)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (active)
                        mb.Activate();
                    else
                        mb.Deactivate();
                }
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.m_Active)
                    child.gameObject.ActivationChanged(active);
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb)
                mb.Destroyed();
            components.Remove(c);
            c.destroyed = true;
        }

        /// <summary>Destroys this object and its children now, with OnDisable/OnDestroy.</summary>
        internal void DestroyHierarchy()
        {
            if (destroyed)
                return;
            if (activeInHierarchy)
                ActivationChanged(false);
            foreach (var child in transform.children.ToArray())
                child.gameObject.DestroyHierarchy();
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb)
                    mb.Destroyed();
            transform.SetParent(null, false);
            foreach (var c in components)
                c.destroyed = true;
            destroyed = true;
            live.Remove(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components)
                for (var t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == type || t.FullName == type)
                        return c;
            return null;
        }
        public T[] GetComponents<T>() => Collect<T>(false, false, true).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Collect<T>(false, false, true)); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var l = Collect<T>(true, false, includeInactive); return l.Count > 0 ? l[0] : default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(true, false, includeInactive).ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(Collect<T>(true, false, includeInactive)); }
        public T GetComponentInParent<T>(bool includeInactive = false) { var l = Collect<T>(false, true, includeInactive); return l.Count > 0 ? l[0] : default; }

        /// <summary>Components of type T on this object, then down its children (depth first) or up its parents.</summary>
        List<T> Collect<T>(bool children, bool parents, bool includeInactive)
        {
            var list = new List<T>();
            void Visit(GameObject go)
            {
                if (includeInactive || go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T t)
                            list.Add(t);
                if (children)
                    foreach (var ch in go.transform.children)
                        Visit(ch.gameObject);
                if (parents && go.transform.parent != null)
                    Visit(go.transform.parent.gameObject);
            }
            Visit(this);
            return list;
        }
    }
}
