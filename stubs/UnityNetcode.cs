// Stand-in for Unity Netcode (Unity.Netcode), the game's networking, which can't be had here: only the members that MobDrops, its example and its tests call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    // The game's network session: the host starts it as the server, a player who joins starts it as a client.
    public class NetworkManager
    {
        public static NetworkManager Singleton { get; } = new();

        public bool IsServer { get; private set; }

        public void StartHost() => IsServer = true;

        public void StartClient() => IsServer = false;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool IsServer => NetworkManager.Singleton.IsServer;
    }

    public class NetworkObject : MonoBehaviour
    {
        internal static readonly Dictionary<ulong, NetworkObject> Spawned = new();

        public ulong NetworkObjectId { get; private set; }

        public void Spawn(bool destroyWithScene = false)
        {
            if (!NetworkManager.Singleton.IsServer)
                throw new InvalidOperationException("Only the server can spawn NetworkObjects");
            // Spawning an object twice registers it again under a new id here; Netcode throws
            // instead.
            NetworkObjectId = (ulong)Spawned.Count + 1;
            Spawned[NetworkObjectId] = this;
        }
    }

    // Refers to a spawned NetworkObject by its id, as it crosses the network.
    public struct NetworkObjectReference
    {
        private readonly ulong networkObjectId;

        public NetworkObjectReference(NetworkObject networkObject)
        {
            networkObjectId = networkObject.NetworkObjectId;
        }

        public static implicit operator NetworkObjectReference(NetworkObject networkObject) => new(networkObject);

        public bool TryGet(out NetworkObject networkObject) => NetworkObject.Spawned.TryGetValue(networkObjectId, out networkObject);
    }
}
