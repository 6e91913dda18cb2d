// Stand-in for the A* Pathfinding Project: AIPath and Seeker are only field types in NPCMovement.
using UnityEngine;

namespace Pathfinding
{
    public class AIPath : MonoBehaviour
    {
    }

    public class Seeker : MonoBehaviour
    {
    }
}
