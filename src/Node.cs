using Mirror;
using UnityEngine;

public class Node : MonoBehaviour
{

    private GameObject unit;
    public GameObject unitPrefab;

    public GameObject GetUnit() { return unit; }

    [Server]
    public void SummonUnitOnNode(NetworkConnection conn)
    {
        GameObject summonedUnit = Instantiate(unitPrefab, transform.position, transform.rotation);
        // Keeps the spawned unit so GetUnit can report what occupies this spot.
        unit = summonedUnit;

        // Spawning with the connection gives that player authority, which units read to choose
        // their enemy tag.
        NetworkServer.Spawn(summonedUnit, conn);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
