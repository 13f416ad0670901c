/*
 * Holds the shared lives and the game-on flag, and starts the match on the server one Update after
 * the second player joins by reading a static flag that GameNetworkManager sets. HandleGameEnd
 * stops spawning and tells each connected player, through a targeted RPC, whether its side matched
 * the winner.
 */
using Mirror;
using System.Linq;
using UnityEngine;

public class GameManager : NetworkBehaviour
{
    public static bool initializeGameNextFrame = false;
    public static GameManager Instance;

    [SyncVar]
    public int homeLives = 3;
    [SyncVar]
    public int awayLives = 3;

    public bool isGameOn = false;

    [Server]
    public void HandleGameEnd(bool isHomeWin)
    {
        isGameOn = false;
        Spawner.isGameEnded = true;
        foreach (PlayerManager player in NetworkServer.connections.Where((kv) => kv.Value.identity != null).Select((x) => x.Value.identity.GetComponent<PlayerManager>()).ToArray())
        {
            SendGameEndClient(player.connectionToClient, player.isHomePlayer == isHomeWin);
        }
    }

    [TargetRpc]
    void SendGameEndClient(NetworkConnection conn, bool isWin)
    {
        Debug.Log($"Game ended {(isWin ? "You Won!" : "You Lost")}");
    }

    void Awake()
    {
        Instance = this;
    }

    [Server]
    void Update()
    {
        if (initializeGameNextFrame)
        {
            // Cleared first so initialization runs once each time the flag is raised.
            initializeGameNextFrame = false;
            InitializeGame();
            isGameOn = true;
        }

    }

    void InitializeGame()
    {
        Spawner.isGameStarted = true;
        Debug.Log("Game is initialized at server.");
    }
}
