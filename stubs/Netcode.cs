// Stand-in for Netcode for GameObjects (Unity.Netcode), not the library: one peer in host mode,
// with no transport and no second peer. The RPC attributes are markers: calling an RPC method runs
// its body on this peer, which is what a lone host does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership { get; set; } = true;
    }

    public class ClientRpcAttribute : Attribute { }

    public class NetworkManager : MonoBehaviour
    {
        /// <summary>The manager that joined the scene last.</summary>
        public static NetworkManager Singleton { get; internal set; }

        public NetworkManager() { Singleton = this; }

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsListening { get; private set; }
        public NetworkSpawnManager SpawnManager { get; } = new NetworkSpawnManager();

        /// <summary>Becomes server and client at once, and spawns the scene's NetworkObjects.</summary>
        public bool StartHost()
        {
            IsServer = IsClient = IsHost = IsListening = true;
            foreach (NetworkObject objeto in Escena.Componentes<NetworkObject>(false).Where(o => !o.IsSpawned))
                objeto.Spawn();
            return true;
        }
    }

    public class NetworkSpawnManager
    {
        public Dictionary<ulong, NetworkObject> SpawnedObjects { get; } = new Dictionary<ulong, NetworkObject>();
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong NetworkObjectId { get; private set; }
        public bool IsSpawned { get; private set; }

        /// <summary>Takes the next id and registers it with the manager.</summary>
        public void Spawn(bool destroyWithScene = false)
        {
            Dictionary<ulong, NetworkObject> spawneados = NetworkManager.Singleton.SpawnManager.SpawnedObjects;
            NetworkObjectId = (ulong)spawneados.Count + 1;
            spawneados[NetworkObjectId] = this;
            IsSpawned = true;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
    }
}
