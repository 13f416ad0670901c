/*
 * Holds each player's synced side and mana; a summon spends nextSummonMana, which starts at 10,
 * and a kill of an enemy on the player's side adds 15 to currentMana.
 */
using Mirror;
using UnityEngine;

public class PlayerManager : NetworkBehaviour
{
    [SyncVar]
    public bool isHomePlayer;

    [ClientCallback]
    void Update()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        if (!hasAuthority)
        {
            return;
        }
    }

    [ClientRpc]
    public void SetHomeCamera()
    {
        if (isLocalPlayer)
        {
            Camera camera = Camera.main;
        }
    }

    [SyncVar]
    public int currentMana = 100;
    [SyncVar]
    public int nextSummonMana = 10;

}
