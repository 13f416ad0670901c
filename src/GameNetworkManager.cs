/*
 * Sets the transport port and, as players join, spawns each one a summoner and assigns sides: the
 * first player is home, and the second is away and triggers the game start.
 */
using Mirror;
using System;
using UnityEngine;

public class GameNetworkManager : NetworkManager
{
    [SerializeField]
    private Transform homeSummonerLocation;
    [SerializeField]
    private Transform awaySummonerLocation;
    [SerializeField]
    private GameObject summonerPrefab;

    public override void Awake()
    {
        // The PORT environment variable is used when it parses as an unsigned 16-bit number;
        // otherwise, including when it is unset, the port is 7777.
        GetComponent<kcp2k.KcpTransport>().Port = UInt16.TryParse(System.Environment.GetEnvironmentVariable("PORT"), out ushort port) ? port : (ushort)7777;
        base.Awake();
    }

    public override void OnServerAddPlayer(NetworkConnection conn)
    {
        base.OnServerAddPlayer(conn);

        // After the base call, numPlayers already counts this connection, so 1 means the first
        // player; any later player gets the away location.
        NetworkServer.Spawn(Instantiate(summonerPrefab, numPlayers == 1 ? homeSummonerLocation.position : awaySummonerLocation.position, numPlayers == 1 ? homeSummonerLocation.rotation : awaySummonerLocation.rotation), conn);
        if (numPlayers == 1)
        {
            PlayerManager player = conn.identity.gameObject.GetComponent<PlayerManager>();
            player.isHomePlayer = true;
            player.SetHomeCamera();
        }

        if (numPlayers == 2)
        {
            PlayerManager player = conn.identity.gameObject.GetComponent<PlayerManager>();
            player.isHomePlayer = false;
            GameManager.initializeGameNextFrame = true;
        }
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);
    }

}
