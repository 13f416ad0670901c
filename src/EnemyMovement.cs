/*
 * Moves an enemy on the server along its side's waypoint list, starting once Spawner calls
 * StartMove and pausing while the game is off. Reaching the last waypoint costs that side one
 * life, may end the game, and destroys the enemy.
 */
using UnityEngine;
using Mirror;
public class EnemyMovement : NetworkBehaviour
{
    private float speed = 4f;
    /// <summary>
    /// Read when the component is constructed, so GameManager.Awake must already have set Instance.
    /// </summary>
    GameManager gameManager = GameManager.Instance;

    [SerializeField]
    public bool isHome;
    private Transform nextTarget;
    private int waypointIndex;

    [Server]
    public void StartMove()
    {
        isHome = gameObject.GetComponent<Enemy>().isHome;
        nextTarget = isHome ? HomeWaypoints.points[0] : AwayWaypoints.points[0];
    }

    [Server]
    void Update()
    {
        if (nextTarget == null)
        {
            return;
        }

        if (!gameManager.isGameOn)
        {
            return;
        }

        Vector3 dir = nextTarget.position - transform.position;
        transform.Translate(dir.normalized * speed * Time.deltaTime);

        // At 4 units per second and 60 frames a second, a step is about 0.07 units, well under the
        // 0.2 arrival radius, so the target is not stepped over.
        if (Vector3.Distance(transform.position, nextTarget.position) < 0.2f)
        {
            GetNextWaypoint();
        }
    }

    [Server]
    void GetNextWaypoint()
    {
        if (waypointIndex == HomeWaypoints.points.Length - 1)
        {
            if (isHome)
            {
                gameManager.homeLives = gameManager.homeLives - 1;
                // A home enemy reaching the end means home loses, hence HandleGameEnd(false).
                if (gameManager.homeLives == 0)
                {
                    gameManager.HandleGameEnd(false);
                }
            }
            else
            {
                gameManager.awayLives = gameManager.awayLives - 1;
                if (gameManager.awayLives == 0)
                {
                    gameManager.HandleGameEnd(true);
                }
            }

            gameObject.GetComponent<Enemy>().HandleDestroyEnemy();
            return;
        }

        waypointIndex++;
        nextTarget = isHome ? HomeWaypoints.points[waypointIndex] : AwayWaypoints.points[waypointIndex];
    }
}
