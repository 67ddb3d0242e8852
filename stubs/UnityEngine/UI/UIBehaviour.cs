// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI), written from this project's callers.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: the MonoBehaviour messages as overridable methods.</summary>
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnCanvasGroupChanged() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }
}
