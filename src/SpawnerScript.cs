/*
 * On the server only, spawns a copy of a prefab every five seconds at the spawner's position,
 * warps its navigation agent onto the navmesh, and gives it one of two area masks at random before
 * spawning it across the network.
 */
using UnityEngine;
using Unity.Netcode;

public class SpawnerScript : NetworkBehaviour
{
    [SerializeField]
    private GameObject spawnObject;
    private float timer;

    // Update is called once per frame
    void Update()
    {
        if (!IsServer) {
            return;
        }

        // The timer starts at zero, so the first spawn happens on the first server frame.
        if (timer <= 0f) {
            timer = 5f;
            SpawnObjectServerRpc();
        }

        if (timer > 0f) {
            timer -= Time.deltaTime;
        }
    }

    [ServerRpc]
    void SpawnObjectServerRpc() {
        GameObject currSpawn = Instantiate(spawnObject);

        UnityEngine.AI.NavMeshHit hit;

        if(UnityEngine.AI.NavMesh.SamplePosition(transform.position, out hit, Mathf.Infinity, -1))
        {
            currSpawn.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(hit.position);
        }

        if(Random.value > 0.5f)
        {
            currSpawn.GetComponent<UnityEngine.AI.NavMeshAgent>().areaMask = 23;
        }
        else
        {
            currSpawn.GetComponent<UnityEngine.AI.NavMeshAgent>().areaMask = 15;
        }

        currSpawn.transform.position = transform.position;
        
        currSpawn.GetComponent<NetworkObject>().Spawn(true);
    }
}
