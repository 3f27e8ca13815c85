// Small working stand-in for Mirror: one process stands for the host and its clients, as host
// mode does, so a Command or ClientRpc runs at once. Only the members the scripts in src/ call,
// plus the host side's start, connect and disconnect.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public class CommandAttribute : Attribute { }

    public class ClientRpcAttribute : Attribute { }

    public class SyncVarAttribute : Attribute { }

    /** A player object is seen as its own player's machine sees it; spawned objects are the server's. */
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer => NetworkServer.server.Contains(gameObject);

        public bool isLocalPlayer => NetworkServer.connections.Contains(gameObject);

        public bool isClientOnly => isLocalPlayer && !isServer;
    }

    /** The list of ids, synced by being shared in one process. */
    public class SyncListInt : List<int>
    {
    }

    public static class NetworkServer
    {
        /** Each connection's player object, the host's first. */
        public static readonly List<GameObject> connections = new List<GameObject>();
        internal static readonly HashSet<GameObject> server = new HashSet<GameObject>();

        public static void Spawn(GameObject obj, GameObject owner) => server.Add(obj);

        public static void Destroy(GameObject obj) => UnityEngine.Object.Destroy(obj);

        /** Host side: starts anew with no connections. */
        public static void Listen()
        {
            connections.Clear();
            server.Clear();
        }

        /** Host side: a new connection with its player; the first is the host's own. */
        public static void AddPlayer(GameObject player)
        {
            if (connections.Count == 0)
                server.Add(player);
            connections.Add(player);
        }

        /** Host side: the connection leaves and its player object is destroyed. */
        public static void Disconnect(GameObject player)
        {
            connections.Remove(player);
            Destroy(player);
        }
    }
}
