// Stand-in for Unity's Object.Instantiate copy (Unity engine), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace UnityEngine
{
    /// <summary>
    /// Instantiate: a GameObject hierarchy is copied component by component; instance fields are copied
    /// (values, strings, object references, arrays, lists and [Serializable] classes and structs), references into the
    /// copied hierarchy are remapped, and other reference fields keep the value the new component was built with.
    /// </summary>
    internal static class Clone
    {
        static readonly object Keep = new object();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Copy(Object original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? at)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp)
            {
                var copy = CopyHierarchy(comp.gameObject, parent, worldSpace, at);
                return copy.components[comp.gameObject.components.IndexOf(comp)];
            }
            if (original is GameObject go)
                return CopyHierarchy(go, parent, worldSpace, at);
            var asset = (Object)CopyAsset(original);
            asset.destroyed = false;
            asset.name = original.name + "(Clone)";
            return asset;
        }

        static GameObject CopyHierarchy(GameObject src, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? at)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyObject(src, null, map);
            root.m_Name = src.name + "(Clone)";
            var st = src.transform;
            var rt = root.transform;
            rt.m_Parent = parent;
            parent?.children.Add(rt);
            if (at.HasValue)
            {
                rt.position = at.Value.position;
                rt.rotation = at.Value.rotation;
            }
            else if (parent == null || worldSpace)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
                var s = st.lossyScale;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                rt.localScale = new Vector3(ps.x != 0 ? s.x / ps.x : 0, ps.y != 0 ? s.y / ps.y : 0, ps.z != 0 ? s.z / ps.z : 0);
            }
            foreach (var pair in map)
                (pair.Key as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c)
                {
                    CopyFields(c, (Component)pair.Value, map);
                    (pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                }
            if (rt is RectTransform rect && parent != null && !worldSpace && !at.HasValue)
                rect.anchoredPosition = ((RectTransform)st).anchoredPosition;
            if (root.activeInHierarchy)
                root.ActivationChanged(true);
            return root;
        }

        /// <summary>Makes the copy's objects and components (fields not copied yet), registering each pair in map.</summary>
        static GameObject CopyObject(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType()) { layer = src.layer, tag = src.tag };
            go.m_Active = src.activeSelf;
            map[src] = go;
            var t = go.transform;
            map[src.transform] = t;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.children.Add(t);
            }
            foreach (var c in src.components)
            {
                if (c is Transform)
                    continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
                if (c is Behaviour b)
                    ((Behaviour)nc).m_Enabled = b.m_Enabled;
                if (nc is MonoBehaviour mb)
                    EngineLoop.behaviours.Add(mb);
            }
            foreach (var child in src.transform.children)
                CopyObject(child.gameObject, t, map);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (var type = src.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Transform); type = type.BaseType)
                CopyDeclaredFields(type, src, dst, map);
        }

        static void CopyDeclaredFields(Type type, object src, object dst, Dictionary<object, object> map)
        {
            // Every instance field declared on the type is visited, private and readonly ones and
            // property backing fields included, whereas Unity's Instantiate copies only serialized
            // fields (public or [SerializeField]) and leaves the others at the values set when the
            // new component is constructed.
            foreach (var f in type.GetFields(Fields))
            {
                var v = CopyValue(f.GetValue(src), map);
                if (v != Keep)
                    f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null stays null, whereas Unity's serializer fills a null field of a [Serializable]
            // class type with a new instance on the copy.
            if (v == null || v is string)
                return v;
            var type = v.GetType();
            if (type.IsValueType)
            {
                // A [Serializable] struct is copied field by field (a fresh box), so its references get remapped too.
                if (type.IsPrimitive || type.IsEnum || !type.IsDefined(typeof(SerializableAttribute), false) || (type.Namespace ?? "").StartsWith("System"))
                    return v;
                var s = RuntimeHelpers.GetObjectValue(v);
                CopyDeclaredFields(type, v, s, map);
                return s;
            }
            if (map.TryGetValue(v, out var mapped))
                return mapped;
            if (v is Object)
                return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v)
                    nl.Add(CopyValue(e, map));
                return nl;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System"))
            {
                var n = RuntimeHelpers.GetUninitializedObject(type);
                // Registering the new object first makes two fields that share one object on the
                // original share one copy. Unity's serializer, without [SerializeReference],
                // stores such objects by value, so each field gets its own copy.
                map[v] = n;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    CopyDeclaredFields(t, v, n, map);
                return n;
            }
            return Keep;
        }

        /// <summary>An asset (material, text, ...) is copied whole; its generic collections are copied, not shared.</summary>
        static object CopyAsset(Object original)
        {
            var copy = original.MemberwiseCopy();
            for (var t = copy.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    var v = f.GetValue(copy);
                    var ft = v?.GetType();
                    if (v is Array a)
                        f.SetValue(copy, a.Clone());
                    else if (ft != null && ft.IsGenericType && ft.Namespace == "System.Collections.Generic"
                        && Array.Exists(ft.GetConstructors(), c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsAssignableFrom(ft)))
                        f.SetValue(copy, Activator.CreateInstance(ft, v));
                }
            return copy;
        }
    }
}
