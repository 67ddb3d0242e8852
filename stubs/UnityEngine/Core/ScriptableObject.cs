// Stand-in for UnityEngine.ScriptableObject (Unity engine), written from this project's callers.
namespace UnityEngine
{
    public partial class ScriptableObject : Object { }
}
