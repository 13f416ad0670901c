// Stand-in for the Mirror networking library and its kcp2k transport, not the library: the server and
// every client live in one process, as in Mirror's host mode, with no sockets. A [Command], [ClientRpc]
// or [TargetRpc] is a plain call and a [SyncVar] a plain field.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public class ServerAttribute : Attribute
    {
    }

    public class ClientCallbackAttribute : Attribute
    {
    }

    public class CommandAttribute : Attribute
    {
    }

    public class ClientRpcAttribute : Attribute
    {
    }

    public class TargetRpcAttribute : Attribute
    {
    }

    public class SyncVarAttribute : Attribute
    {
    }

    public class NetworkIdentity : MonoBehaviour
    {
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkConnection connectionToClient { get; internal set; }

        public bool hasAuthority => connectionToClient != null;

        public bool isLocalPlayer => connectionToClient?.identity?.gameObject == gameObject;
    }

    public class NetworkConnection
    {
        public NetworkIdentity identity { get; internal set; }
    }

    public static class NetworkServer
    {
        public static Dictionary<int, NetworkConnection> connections = new Dictionary<int, NetworkConnection>();

        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null)
        {
            foreach (NetworkBehaviour behaviour in obj.GetComponentsInChildren<NetworkBehaviour>())
            {
                behaviour.connectionToClient = ownerConnection;
            }
        }

        public static void Destroy(GameObject obj)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    public static class NetworkClient
    {
        public static bool active;
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;

        public int numPlayers => NetworkServer.connections.Count(pair => pair.Value.identity != null);

        public virtual void Awake()
        {
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn)
        {
            GameObject player = Instantiate(playerPrefab, playerPrefab.transform.position, playerPrefab.transform.rotation);
            conn.identity = player.GetComponent<NetworkIdentity>();
            NetworkServer.Spawn(player, conn);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            NetworkClient.active = false;
        }

        // Stand-in only: a client connects and asks for its player, as Mirror does.
        public NetworkConnection JoinPlayer()
        {
            NetworkConnection conn = new NetworkConnection();
            NetworkServer.connections.Add(NetworkServer.connections.Count, conn);
            NetworkClient.active = true;
            OnServerAddPlayer(conn);
            return conn;
        }
    }
}

namespace kcp2k
{
    public class KcpTransport : UnityEngine.MonoBehaviour
    {
        public ushort Port = 7777;
    }
}
