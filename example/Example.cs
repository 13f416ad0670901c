// The host's part, which Unity and Mirror play in the real game: builds the scene that the scripts
// expect, seats two players, clicks their summoners and runs the frames until the game ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the built scene's key objects in static fields, so Main and the tests can reach them after
/// BuildScene.
/// </summary>
public static class Example
{
    /// <summary>
    /// Simulated seconds per frame, 50 frames a second, so Main's 600-second cap is at most 30000
    /// frames.
    /// </summary>
    public const float FrameTime = 0.02f;

    public static GameNetworkManager manager;
    public static Spawner spawner;
    public static Transform homeSummonerSpot;
    public static Transform awaySummonerSpot;

    public static void Main()
    {
        // One frame first, so the scene's behaviours get Awake and Start before any player joins;
        // the port is printed only after that frame.
        BuildScene();
        MonoBehaviour.RunFrame(FrameTime);
        Console.WriteLine("Port " + manager.GetComponent<kcp2k.KcpTransport>().Port);
        // Join order picks the sides: the first connection is the home player, the second the away
        // player, as the tests check.
        NetworkConnection home = manager.JoinPlayer();
        NetworkConnection away = manager.JoinPlayer();
        // The clicks come in the same instant as the joins, with no frame between, so they land
        // before the frame in which the tests see the game turn on.
        for (int i = 0; i < 4; i++)
        {
            Click(home, PointerEventData.InputButton.Left);
        }
        for (int i = 0; i < 2; i++)
        {
            Click(away, PointerEventData.InputButton.Left);
        }
        // Stops when the game ends or after 600 simulated seconds; time gathers float error, so
        // the cap may fall a frame off.
        for (float time = 0f; !Spawner.isGameEnded && time < 600f; time += FrameTime)
        {
            MonoBehaviour.RunFrame(FrameTime);
        }
        Report("Home", GameManager.Instance.homeLives, home, Spawner.homeEnemies);
        Report("Away", GameManager.Instance.awayLives, away, Spawner.awayEnemies);
    }

    /// <summary>
    /// Prints a side's lives, its player's current mana and the distinct names of the enemies still
    /// listed for that side.
    /// </summary>
    static void Report(string side, int lives, NetworkConnection player, List<GameObject> enemies)
    {
        // The tests find every home enemy named HomeEnemy and every away one AwayEnemy, so
        // Distinct leaves at most one name; an empty list prints nothing after the colon.
        Console.WriteLine(side + " lives " + lives + ", mana " + player.identity.GetComponent<PlayerManager>().currentMana + ", enemies on the field: " + string.Join(", ", enemies.Select(enemy => enemy.name).Distinct()));
    }

    // The player clicks the summoner that it owns.
    public static void Click(NetworkConnection player, PointerEventData.InputButton button)
    {
        // Only objects in the scene are found, so the summoner prefab, which carries the same tag
        // but is marked as a prefab, is skipped.
        foreach (GameObject summonerObject in GameObject.FindGameObjectsWithTag("summoner"))
        {
            SummonManager summoner = summonerObject.GetComponent<SummonManager>();
            // A reference comparison with the connection the summoner was spawned for, so a click
            // reaches only that player's own summoner.
            if (summoner.connectionToClient == player)
            {
                summoner.OnPointerClick(new PointerEventData { button = button });
            }
        }
    }

    // A fresh scene, as Unity loads it: two paths of four waypoints, four nodes a side.
    public static void BuildScene()
    {
        // Scripts keep static lists and flags that outlive a scene; they are reset here so each
        // call, one per test, starts from nothing.
        MonoBehaviour.ClearScene();
        NetworkServer.connections.Clear();
        Spawner.homeEnemies.Clear();
        Spawner.awayEnemies.Clear();
        Spawner.isGameStarted = false;
        Spawner.isGameEnded = false;
        GameManager.initializeGameNextFrame = false;

        GameObject bullet = Prefab("Bullet");
        bullet.AddComponent<Bullet>();
        GameObject turretObject = Prefab("Turret");
        Turret turret = turretObject.AddComponent<Turret>();
        turret.attackPrefab = bullet;
        // The attack point hangs one unit above the pivot as its child, so it turns with the pivot
        // and is copied with the turret.
        turret.rotatePivot = Place("RotatePivot", new Vector3(0f, 0f, 0f), turretObject.transform);
        turret.attackPoint = Place("AttackPoint", new Vector3(0f, 1f, 0f), turret.rotatePivot);

        spawner = new GameObject("Spawner").AddComponent<Spawner>();
        // Spawn points 30 apart on x: each side's enemies walk along their own x (0 home, 30 away)
        // toward growing z.
        spawner.homeSpawnPoint = Place("HomeSpawnPoint", new Vector3(0f, 0f, 0f), null);
        spawner.awaySpawnPoint = Place("AwaySpawnPoint", new Vector3(30f, 0f, 0f), null);
        spawner.homeEnemyPrefab = EnemyPrefab("HomeEnemy");
        spawner.awayEnemyPrefab = EnemyPrefab("AwayEnemy");
        Transform homePath = new GameObject("HomeWaypoints").AddComponent<HomeWaypoints>().transform;
        Transform awayPath = new GameObject("AwayWaypoints").AddComponent<AwayWaypoints>().transform;
        GameObject homeNodes = new GameObject("HomeNodes") { tag = "homeNodes" };
        GameObject awayNodes = new GameObject("AwayNodes") { tag = "awayNodes" };
        // Waypoints at z 20, 40, 60 and 80; nodes at z 10, 30, 50 and 70, five units outside their
        // path (x -5 and 35) and two up.
        for (int i = 1; i <= 4; i++)
        {
            Place("Waypoint", new Vector3(0f, 0f, 20f * i), homePath);
            Place("Waypoint", new Vector3(30f, 0f, 20f * i), awayPath);
            Place("Node", new Vector3(-5f, 2f, 20f * i - 10f), homeNodes.transform).gameObject.AddComponent<Node>().unitPrefab = turretObject;
            Place("Node", new Vector3(35f, 2f, 20f * i - 10f), awayNodes.transform).gameObject.AddComponent<Node>().unitPrefab = turretObject;
        }
        new GameObject("GameManager").AddComponent<GameManager>();

        GameObject player = Prefab("Player");
        player.AddComponent<NetworkIdentity>();
        player.AddComponent<PlayerManager>();
        GameObject summoner = Prefab("Summoner");
        summoner.tag = "summoner";
        summoner.AddComponent<SummonManager>();
        homeSummonerSpot = Place("HomeSummonerSpot", new Vector3(-10f, 0f, 0f), null);
        // A yaw of 90 degrees faces the home summoner along +x toward its path at x 0; 270 faces
        // the away one along -x toward its path at x 30.
        homeSummonerSpot.rotation = Quaternion.Euler(0f, 90f, 0f);
        awaySummonerSpot = Place("AwaySummonerSpot", new Vector3(40f, 0f, 0f), null);
        awaySummonerSpot.rotation = Quaternion.Euler(0f, 270f, 0f);

        GameObject managerObject = new GameObject("NetworkManager");
        // Its Port starts at 7777, the value the tests expect when PORT is unset or is not a
        // number.
        managerObject.AddComponent<kcp2k.KcpTransport>();
        manager = managerObject.AddComponent<GameNetworkManager>();
        manager.playerPrefab = player;
        // The inspector's part: the manager's private serialized fields.
        Serialize("homeSummonerLocation", homeSummonerSpot);
        Serialize("awaySummonerLocation", awaySummonerSpot);
        Serialize("summonerPrefab", summoner);
    }

    /// <summary>
    /// Prefab objects and their children stay out of scene queries and the frame loop, so they get
    /// no Awake or Update; only their instantiated copies do.
    /// </summary>
    static GameObject Prefab(string name)
    {
        return new GameObject(name) { isPrefab = true };
    }

    static GameObject EnemyPrefab(string name)
    {
        GameObject enemy = Prefab(name);
        // The health bar is a child Image one unit above; each copy's Enemy points at the copy's
        // own bar, not the prefab's.
        enemy.AddComponent<Enemy>().healthBar = Place("HealthBar", new Vector3(0f, 1f, 0f), enemy.transform).gameObject.AddComponent<Image>();
        enemy.AddComponent<EnemyMovement>();
        return enemy;
    }

    /// <summary>
    /// The position is stored as a world position before the parent is set, and setting the parent
    /// moves nothing.
    /// </summary>
    static Transform Place(string name, Vector3 position, Transform parent)
    {
        Transform placed = new GameObject(name).transform;
        placed.position = position;
        placed.parent = parent;
        return placed;
    }

    static void Serialize(string field, object value)
    {
        // A name that matches no private instance field of GameNetworkManager makes GetField
        // return null and SetValue throw.
        typeof(GameNetworkManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, value);
    }
}
