// Stand-in for Unity Netcode (Unity.Netcode), the game's networking, which can't be had here: only the members that MobDrops, its example and its tests call.
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkBehaviour : MonoBehaviour { }

    public class NetworkObject : MonoBehaviour
    {
        internal static readonly Dictionary<ulong, NetworkObject> Spawned = new();

        public ulong NetworkObjectId { get; private set; }

        public void Spawn(bool destroyWithScene = false)
        {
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
