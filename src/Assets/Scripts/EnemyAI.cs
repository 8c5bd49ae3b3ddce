/*
 * Server-side enemy steering. The enemy heads for the nexus and scans for players every half
 * second on the way. Once it locks onto a player, it chases them and attacks within 2 units on a
 * one-second cooldown. It returns to the nexus when the player gets 15 or more units away.
 */
using UnityEngine;
using UnityEngine.AI;
using Unity.Netcode;
using Unity.Collections;

public class EnemyAI : NetworkBehaviour
{
    NavMeshAgent agent;
    GameObject nexus;
    GameObject target;
    float speed = 2;
    float attackCooldown = 0;
    float detectCooldown = 0;
    bool isChasing = false;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        nexus = GameObject.Find("Nexus/NexusDest");
        target = nexus;
    }

    void Update()
    {
        if (!IsServer) return;

        // A despawned target compares equal to null in Unity, so the enemy falls back to the
        // nexus.
        if (target == null) target = nexus;
        if (target == nexus) {
            if (detectCooldown <= 0) {
                detectCooldown = 0.5f;
                Collider[] colliders = Physics.OverlapSphere(transform.position, 10);
                foreach(var hit in colliders) {
                    if (hit.tag == "Player") {
                        target = hit.gameObject;
                        isChasing = true;
                        break;
                    }
                }
            }
            else detectCooldown -= Time.deltaTime;
        } else {
            float distance = Vector3.Distance(transform.position, target.transform.position);
            if (distance >= 15) {
                target = nexus;
            }
            else if (distance < 2 && attackCooldown <= 0) {
                target.GetComponent<PlayerBehaviour>().DamagePlayerServerRpc(target.GetComponent<NetworkObject>().OwnerClientId, 20);
                attackCooldown = 1f;
            }

        }


        agent.destination = target.transform.position;

        if (attackCooldown > 0) attackCooldown -= Time.deltaTime;
        if (isChasing) {
            // isChasing stays true once set, so speed keeps rising by 0.2 per second, for example
            // from 2 to 4 after 10 seconds.
            speed += Time.deltaTime/5;
            agent.speed = speed;
        }
    }
}
