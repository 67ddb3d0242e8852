// Stand-in for UnityEngine.AI (Unity engine), written from this project's callers: they only import the namespace.
namespace UnityEngine.AI
{
    public partial class NavMeshAgent : Behaviour
    {
    }
}
