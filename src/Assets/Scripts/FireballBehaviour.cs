/*
 * A server-spawned projectile that moves straight ahead each physics step and despawns after 10
 * seconds. On the server, hitting a player deals 10 to 19 damage and hitting an enemy despawns
 * both objects. Hitting anything else bounces the fireball back in a jittered direction and adds 2
 * to its speed.
 */
using UnityEngine;
using Unity.Netcode;

public class FireballBehaviour : NetworkBehaviour
{
    float life = 10;
    float speed = 3;
    Rigidbody rb;
    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        rb.MovePosition(transform.position + transform.forward * Time.deltaTime * speed);
        life -= Time.deltaTime;
        if (life <= 0) {
            SelfDestructServerRpc();
        }
    }

    void OnCollisionEnter(Collision col) {
        if (!IsServer) return;
        if (col.gameObject.tag == "Player") {
            ulong id = col.gameObject.GetComponent<NetworkObject>().OwnerClientId;
            col.gameObject.GetComponent<PlayerBehaviour>().DamagePlayerServerRpc(id, Random.Range(10,20));
            SelfDestructServerRpc();
        }
        else if (col.gameObject.tag == "Enemy") {
            DestroyEnemyServerRpc(col.gameObject);
            SelfDestructServerRpc();
        }
        else {
            // Reversing forward and adding up to 1 of jitter per axis gives a rough bounce; only
            // the direction of the sum is used for the new facing.
            transform.forward = -transform.forward + new Vector3(Random.Range(-1.0f,1.0f),Random.Range(-1.0f,1.0f),Random.Range(-1.0f,1.0f));
            speed += 2;
        }
    }

    [ServerRpc(RequireOwnership = false)]
    void DestroyEnemyServerRpc(NetworkObjectReference obj) {
        ((GameObject)obj).GetComponent<NetworkObject>().Despawn();
    }

    [ServerRpc(RequireOwnership = false)]
    void SelfDestructServerRpc() {
        gameObject.GetComponent<NetworkObject>().Despawn();
    }

}
