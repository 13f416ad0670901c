/*
 * Runs timed waves on the server once GameManager sets isGameStarted: the first wave comes after 2
 * seconds and later ones every timeBetweenWaves seconds. Each step of a wave spawns one home and
 * one away enemy, and the static lists hold live enemies until Enemy removes them on death.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Mirror;

public class Spawner : NetworkBehaviour
{
    [SerializeField]
    public Transform homeSpawnPoint;
    [SerializeField]
    public Transform awaySpawnPoint;
    [SerializeField]
    public GameObject homeEnemyPrefab;
    [SerializeField]
    public GameObject awayEnemyPrefab;

    public float timeBetweenWaves = 10f;
    private float countdown = 2f;

    private int waveNumber = 1;

    public static List<GameObject> homeEnemies = new List<GameObject>();
    public static List<GameObject> awayEnemies = new List<GameObject>();

    public static bool isGameStarted = false;
    public static bool isGameEnded = false;

    void Start()
    {
    }

    [Server]
    void Update()
    {

        if (isGameStarted)
        {
            if (countdown <= 0f)
            {
                countdown = timeBetweenWaves;
                StartCoroutine(SpawnWave());
            }

            countdown -= Time.deltaTime;
        }

        // Ending stops new waves, but a wave coroutine that is already running still finishes its
        // loop.
        if (isGameEnded)
        {
            isGameStarted = false;
        }

    }

    [Server]
    void Spawn()
    {
        GameObject homeEnemy = GameObject.Instantiate(homeEnemyPrefab, homeSpawnPoint.position, homeSpawnPoint.rotation);
        GameObject awayEnemy = GameObject.Instantiate(awayEnemyPrefab, awaySpawnPoint.position, awaySpawnPoint.rotation);

        // Sides must be set before StartMove, which reads Enemy.isHome to choose a waypoint list.
        homeEnemy.GetComponent<Enemy>().SetEnemyIsHome(true);
        awayEnemy.GetComponent<Enemy>().SetEnemyIsHome(false);

        homeEnemy.GetComponent<EnemyMovement>().StartMove();
        awayEnemy.GetComponent<EnemyMovement>().StartMove();

        homeEnemies.Add(homeEnemy);
        awayEnemies.Add(awayEnemy);

        NetworkServer.Spawn(homeEnemy);
        NetworkServer.Spawn(awayEnemy);
    }

    [Server]
    IEnumerator SpawnWave()
    {
        // Each wave has at least 5 pairs: waves 1 to 5 spawn 5 and wave 7 spawns 7, each 0.5
        // seconds apart.
        for (int i = 0; i < (waveNumber < 5 ? 5 : waveNumber); i++)
        {
            Spawn();
            yield return new WaitForSeconds(0.5f);
        }

        waveNumber += 1;
        yield break;
    }
}
