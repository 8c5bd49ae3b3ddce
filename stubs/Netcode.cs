// Stand-in for Netcode for GameObjects: one process is the network. The host is server and client 0; a client is
// client 1 of a stand-in server here. RPC bodies run here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode;

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Singleton;
    public GameObject playerPrefab;
    public bool IsServer, IsClient;
    public ulong LocalClientId;
    public Dictionary<ulong, NetworkClient> ConnectedClients { get; } = new();
    public NetworkClient LocalClient => ConnectedClients[LocalClientId];

    void Awake() => Singleton = this;

    public void StartHost()
    {
        IsServer = true;
        StartClient(0);
    }

    /// <summary>
    /// Any client here spawns every scene object itself and makes its own player; in Netcode the
    /// server spawns these and clients receive them.
    /// </summary>
    public void StartClient(ulong clientId = 1)
    {
        IsClient = true;
        LocalClientId = clientId;
        foreach (var networkObject in FindObjectsOfType<NetworkObject>()) networkObject.Spawn();
        ConnectClient(clientId);
    }

    // A client connects and gets its player.
    public void ConnectClient(ulong clientId)
    {
        var player = Instantiate(playerPrefab).GetComponent<NetworkObject>();
        ConnectedClients[clientId] = new NetworkClient { PlayerObject = player };
        player.SpawnAsPlayerObject(clientId);
    }
}

public class NetworkClient { public NetworkObject PlayerObject; }

public class NetworkObject : MonoBehaviour
{
    public ulong OwnerClientId;
    public bool IsSpawned;

    public void Spawn(bool destroyWithScene = false) => SpawnAsPlayerObject(0);

    public void SpawnAsPlayerObject(ulong clientId)
    {
        (OwnerClientId, IsSpawned) = (clientId, true);
        foreach (var b in Engine.Tree(gameObject).SelectMany(g => g.GetComponents<NetworkBehaviour>())) b.OnNetworkSpawn();
    }

    public void Despawn() => Destroy(gameObject);
}

public abstract class NetworkBehaviour : MonoBehaviour
{
    public NetworkManager NetworkManager => NetworkManager.Singleton;
    public bool IsServer => NetworkManager.IsServer;
    public bool IsClient => NetworkManager.IsClient;
    public bool IsOwner => NetworkObject.IsSpawned && NetworkObject.OwnerClientId == NetworkManager.LocalClientId;
    /// <summary>
    /// Only this object and its parent are searched; Netcode looks through every ancestor.
    /// </summary>
    NetworkObject NetworkObject => GetComponent<NetworkObject>() ?? transform.parent.GetComponent<NetworkObject>();

    public virtual void OnNetworkSpawn() { }
}

public enum NetworkVariableReadPermission { Everyone }

public enum NetworkVariableWritePermission { Server, Owner }

public class NetworkVariable<T>
{
    T value;
    public Action<T, T> OnValueChanged;

    /// <summary>
    /// Both permissions are dropped, so any side may write Value; Netcode allows only the permitted
    /// side to write.
    /// </summary>
    public NetworkVariable(T value, NetworkVariableReadPermission readPerm, NetworkVariableWritePermission writePerm) => this.value = value;

    public T Value {
        get => value;
        set {
            var previous = this.value;
            this.value = value;
            if (!Equals(previous, value)) OnValueChanged?.Invoke(previous, value);
        }
    }
}

public record struct NetworkObjectReference(GameObject gameObject)
{
    public static implicit operator NetworkObjectReference(NetworkObject networkObject) => new(networkObject.gameObject);
    public static implicit operator NetworkObjectReference(GameObject gameObject) => new(gameObject);
    public static implicit operator GameObject(NetworkObjectReference reference) => reference.gameObject;
}

public class ServerRpcAttribute : Attribute { public bool RequireOwnership; }

public class ClientRpcAttribute : Attribute { }

public struct ServerRpcParams { }

public struct ClientRpcParams { }
