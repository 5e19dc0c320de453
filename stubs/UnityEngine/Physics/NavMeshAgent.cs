// Stand-in for the Unity engine (UnityEngine.AI.NavMeshAgent): the game only holds a reference to one.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
    }
}
