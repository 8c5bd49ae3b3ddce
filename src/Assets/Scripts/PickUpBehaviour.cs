/*
 * Shared carrying of a physics object. The server stores the holder's client id, or -1 when the
 * object is free, and every client switches gravity off and drag up while it is held. Each frame,
 * the holder's client pulls the object toward a point in front of its camera with a force that the
 * server relays to all clients.
 */
using UnityEngine;
using Unity.Netcode;


public class PickUpBehaviour : NetworkBehaviour
{
    private NetworkVariable<long> holderId = new NetworkVariable<long>(-1, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

    public override void OnNetworkSpawn()
    {
        holderId.OnValueChanged += OnHolderUpdate;
    }

    void Update()
    {
        if (holderId.Value == -1) return;
        // Only the holder computes the pull. The id is stored as a long so that -1 can mean
        // nobody.
        if (NetworkManager.Singleton.LocalClientId != (ulong)holderId.Value) return;

        GameObject player = NetworkManager.Singleton.LocalClient.PlayerObject.gameObject;
        GameObject mainCamera = player.transform.Find("Main Camera").gameObject;
        Vector3 chestPos = player.transform.position + mainCamera.transform.forward * 2 + new Vector3(0,0.5f,0);

        float distance = Vector3.Distance( chestPos, transform.position );
        if (distance > 0.1f) 
        {
            // The force grows with the gap: 1 unit away gives a force of 50, and drag 10 damps the
            // motion.
            Vector3 newForce = (chestPos - transform.position) * 50;
            moveServerRpc(newForce);
        }

    }

    void OnHolderUpdate(long prevVal, long newVal)
    {
        Rigidbody rb = GetComponent<Rigidbody>();

        if (newVal == -1) 
        {
            rb.useGravity = true;
            rb.drag = 0;
        }
        else 
        {
            rb.useGravity = false;
            rb.drag = 10;
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void updateHolderServerRpc(ulong playerId)
    {
        // Toggle: the holder's call releases the object, and anyone else can grab it only while it
        // is free.
        if (holderId.Value == (long)playerId) holderId.Value = -1; 
        else if (holderId.Value == -1) holderId.Value = (long)playerId;
    }

    [ServerRpc(RequireOwnership = false)]
    public void moveServerRpc (Vector3 force)
    {
        moveClientRpc(force);
    }

    [ClientRpc]
    public void moveClientRpc (Vector3 force)
    {
        GetComponent<Rigidbody>().AddForce(force);
    }
}
