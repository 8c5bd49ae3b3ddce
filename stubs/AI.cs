// Stand-in for Unity's navigation (UnityEngine.AI): the ground is all walkable, agents walk straight.
namespace UnityEngine.AI;

public struct NavMeshHit { public Vector3 position; }

public static class NavMesh
{
    public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
    {
        hit = new NavMeshHit { position = sourcePosition };
        return true;
    }
}

public class NavMeshAgent : Behaviour
{
    public float speed = 3.5f;
    public int areaMask = -1;
    Vector3? target;

    public Vector3 destination { get => target ?? transform.position; set => target = value; }

    public void Warp(Vector3 newPosition) => transform.position = newPosition;

    internal static void Step(float deltaTime)
    {
        foreach (var agent in Object.FindObjectsOfType<NavMeshAgent>()) {
            var way = agent.destination - agent.transform.position;
            // Full speed at once and no turning; Unity's agent accelerates and by default turns.
            agent.transform.position += way * System.Math.Min(1, agent.speed * deltaTime / way.magnitude);
        }
    }
}
