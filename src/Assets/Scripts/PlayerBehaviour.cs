/*
 * Player actions and damage. On the owning client, left click grabs a Pickable item within 2 units
 * along the camera's view, and releasing the button lets it go. Holding right click fires a
 * fireball once per second through a server call. Damage requests go to the server, which finds
 * the victim's player object and tells every client to play its blood effect. Only the victim's
 * client lowers its own health in PlayerUI.
 */
using Unity.Collections;
using UnityEngine;
using Unity.Netcode;

public class PlayerBehaviour : NetworkBehaviour
{
    [SerializeField] private ParticleSystem bloodParticles;
    [SerializeField] private GameObject fireballObject;
    GameObject mainCamera;
    float cooldown;


    GameObject heldItem = null;

    void Start()
    {
        mainCamera = transform.Find("Main Camera").gameObject;

        /*********** Random Spawning *************/

        GameObject spawningPoint = GameObject.Find("PlayerSpawn");
        // x and z each get up to 5 units of random offset, which spreads players around the spawn
        // point.
        Vector3 pos = spawningPoint.transform.position + new Vector3(transform.position.x + Random.Range(-5.0f,5.0f),transform.position.y,transform.position.z + Random.Range(-5.0f,5.0f));
        transform.position = pos;

        /*****************************************/

    }

    // Update is called once per frame
    void Update()
    {
        // End function if the player is not the owner
        if (!IsOwner) return;

        RaycastHit hit;
        /*********** Left click ********/
        if(Input.GetMouseButtonDown(0)) 
        {
            // Raycast to look for pickable items
            if (Physics.Raycast(transform.position, mainCamera.transform.forward, out hit, 2))
            {
                if(hit.collider.tag == "Pickable")
                {
                    // The same call later releases the item, because the server toggles the
                    // holder. heldItem remembers which item to release.
                    hit.collider.GetComponent<PickUpBehaviour>().updateHolderServerRpc(NetworkManager.Singleton.LocalClientId);
                    heldItem = hit.collider.gameObject;
                }
            }
        }

        // Release item when mouse button up
        if(Input.GetMouseButtonUp(0)) 
        {
            if (heldItem != null) 
            {
                heldItem.GetComponent<PickUpBehaviour>().updateHolderServerRpc(NetworkManager.Singleton.LocalClientId);
                heldItem = null;
            }
        }

        /*********** Right click ********/
        if(Input.GetMouseButton(1) && cooldown <= 0) 
        {
            // Holding the right button fires at most one fireball per second.
            cooldown = 1;
            SpawnProjectileServerRpc(transform.position, mainCamera.transform.forward);
        }

        if (cooldown > 0) cooldown -= Time.deltaTime;
    }

    [ServerRpc]
    private void SpawnProjectileServerRpc(Vector3 spawnPos, Vector3 direction)
    {
        GameObject spawnObj = Object.Instantiate(fireballObject);
        // Spawning 2 units ahead along the view direction keeps the fireball clear of the shooter.
        spawnObj.transform.position = spawnPos + direction * 2;
        spawnObj.transform.forward = direction;

        spawnObj.GetComponent<NetworkObject>().Spawn();
    }

    [ServerRpc(RequireOwnership = false)]
    public void DamagePlayerServerRpc(ulong playerID, int damage, ServerRpcParams serverRpcParams = default) 
    {
        // The player object is passed as a NetworkObjectReference so each client can resolve the
        // same object locally.
        NetworkObjectReference player = NetworkManager.Singleton.ConnectedClients[playerID].PlayerObject;
        DamagePlayerClientRpc(playerID, damage, player);
    }

    
    [ClientRpc]
    void DamagePlayerClientRpc(ulong playerID, int damage, NetworkObjectReference playerRef, ClientRpcParams clientRpcParams = default)
    {
        
        GameObject playerObj = playerRef;
        PlayerBehaviour player = playerObj.GetComponent<PlayerBehaviour>();
        player.emitBloodParticles();
        // Every client shows the blood, but only the victim's own client changes its health.
        if (NetworkManager.LocalClientId != playerID) return;
        PlayerUI UI = NetworkManager.LocalClient.PlayerObject.GetComponent<PlayerUI>();
        UI.damageHealth(damage);

        
    }

    public void emitBloodParticles()
    {
        bloodParticles.Play();
    }
}
