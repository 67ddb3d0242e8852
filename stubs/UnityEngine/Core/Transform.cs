// Stand-in for UnityEngine.Transform (Unity engine), written from this project's callers.
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public enum Space { World, Self }

    public partial class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform m_Parent;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        protected Transform() { }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root => m_Parent == null ? this : m_Parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Matrix4x4 localToWorldMatrix => (m_Parent == null ? Matrix4x4.identity : m_Parent.localToWorldMatrix) * Matrix4x4.TRS(localPosition, localRotation, localScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        /// <summary>World scale, ignoring skew as Unity does.</summary>
        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir != Vector3.zero)
                rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent)
                return;
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot make a transform a child of itself or of one of its children.");
                return;
            }
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            var oldRoot = root.gameObject;
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            // A RectTransform keeps its anchoredPosition (not localPosition) when the world position need not stay.
            Vector2? ap = !worldPositionStays && this is RectTransform rect ? rect.anchoredPosition : null;
            m_Parent?.children.Remove(this);
            m_Parent = parent;
            if (parent != null)
                parent.children.Add(this);
            else
            {
                go.sceneHandle = oldRoot.sceneHandle;
                go.dontDestroyOnLoad = oldRoot.dontDestroyOnLoad;
            }
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(ps.x != 0 ? s.x / ps.x : 0, ps.y != 0 ? s.y / ps.y : 0, ps.z != 0 ? s.z / ps.z : 0);
            }
            else if (ap.HasValue)
                ((RectTransform)this).anchoredPosition = ap.Value;
            if (wasActive != go.activeInHierarchy)
                go.ActivationChanged(!wasActive);
        }

        /// <summary>Takes over another Transform's local values, place among its siblings and children.</summary>
        internal void TakePlaceOf(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            m_Parent = old.m_Parent;
            if (m_Parent != null)
                m_Parent.children[m_Parent.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var c in children)
                c.m_Parent = this;
            old.children.Clear();
            old.m_Parent = null;
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.m_Parent)
                if (t == parent)
                    return true;
            return false;
        }

        /// <summary>Finds a child by name, or by a '/'-path below this transform; inactive children included.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        /// <summary>
        /// A root transform reports 0 and ignores SetSiblingIndex here, unlike Unity, where scene
        /// root objects keep an order of their own that these calls read and change.
        /// </summary>
        public int GetSiblingIndex() => m_Parent == null ? 0 : m_Parent.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
                return;
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(Mathf.Clamp(index, 0, m_Parent.children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void DetachChildren()
        {
            foreach (var c in children.ToArray())
                c.SetParent(null, true);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
                yield return children[i];
        }
    }
}
