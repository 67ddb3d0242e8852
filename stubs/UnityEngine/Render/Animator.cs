// Stand-in for UnityEngine.Animator (Unity engine), written from this project's callers.
namespace UnityEngine
{
    /// <summary>Only looked up as a component: its presence keeps objects out of static batching.</summary>
    public partial class Animator : Behaviour
    {
    }
}
