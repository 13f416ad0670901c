/*
 * Turns a left click by the owning client into a server command. If the player's side has a free
 * Node and enough mana, the command charges the current cost, raises the next cost by 10 and
 * summons on a random free node.
 */
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;

public class SummonManager : NetworkBehaviour, IPointerClickHandler
{
    void Start()
    {
    }

    [Command]
    void CmdSummonUnit()
    {
        PlayerManager player = connectionToClient.identity.GetComponent<PlayerManager>();
        Node[] nodes = GameObject.FindGameObjectWithTag(player.isHomePlayer ? "homeNodes" : "awayNodes").GetComponentsInChildren<Node>().Where((x) => x.GetUnit() == null).ToArray();
        Debug.Log("summon requested");

        // Checked before mana, so nothing is charged when every node is occupied.
        if (nodes.Count() == 0)
        {
            return;
        }

        if (player.currentMana < player.nextSummonMana)
        {
            return;
        }

        player.currentMana = player.currentMana - player.nextSummonMana;
        // Costs climb 10, 20, 30, 40, so the starting 100 mana buys exactly four summons.
        player.nextSummonMana = player.nextSummonMana + 10;
        int randomNodeIndex = Random.Range(0, nodes.Count());

        nodes[randomNodeIndex].SummonUnitOnNode(connectionToClient);
        Debug.Log("An unit is summoned!");
        Debug.Log("Current mana " + player.currentMana.ToString());
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        if (!hasAuthority)
            return;

        CmdSummonUnit();
    }
}
