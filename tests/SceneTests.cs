/*
 * Checks the example scene's game rules with xUnit: each test rebuilds the scene through
 * Example.BuildScene, runs frames of Example.FrameTime seconds through MonoBehaviour.RunFrame,
 * then reads the scripts' public fields and static lists. LoadScene wakes a fresh scene. StartGame
 * also joins two players and runs one more frame so the game is on, and returns their
 * PlayerManagers, home first. Run advances simulated time, TakenHomeNodes lists the home nodes
 * that hold a unit, and clicks go through Example.Click, which reaches only the clicking player's
 * own summoner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The scripts keep static state: tests run one at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneTests
{
    // The first frame wakes the scene, as a scene load does.
    static void LoadScene()
    {
        Example.BuildScene();
        MonoBehaviour.RunFrame(Example.FrameTime);
    }

    // Both players joined and the game on; returns the home and the away player.
    static PlayerManager[] StartGame()
    {
        LoadScene();
        NetworkConnection[] players = { Example.manager.JoinPlayer(), Example.manager.JoinPlayer() };
        // The game turns on only in the frame after both joins, as the second test checks.
        MonoBehaviour.RunFrame(Example.FrameTime);
        return players.Select(player => player.identity.GetComponent<PlayerManager>()).ToArray();
    }

    /// <summary>
    /// Searches the live home node group, not a prefab, in child order (z 10, 30, 50, 70); a node
    /// counts once GetUnit returns a unit.
    /// </summary>
    static Node[] TakenHomeNodes() => GameObject.FindGameObjectWithTag("homeNodes").GetComponentsInChildren<Node>().Where(node => node.GetUnit() != null).ToArray();

    /// <summary>
    /// About seconds divided by FrameTime frames, e.g. 2.1 s gives 105 or 106, as the running float
    /// sum may stop a frame late.
    /// </summary>
    static void Run(float seconds)
    {
        for (float time = 0f; time < seconds; time += Example.FrameTime)
        {
            MonoBehaviour.RunFrame(Example.FrameTime);
        }
    }

    [Theory]
    [InlineData("9000", 9000)]
    [InlineData(null, 7777)]
    [InlineData("abc", 7777)]
    public void ServerTakesPortFromEnvironment(string port, int expected)
    {
        // Set before the first frame and cleared afterwards so later tests see no PORT; a value
        // that is not a number leaves 7777.
        Environment.SetEnvironmentVariable("PORT", port);
        LoadScene();
        Environment.SetEnvironmentVariable("PORT", null);

        Assert.Equal(expected, Example.manager.GetComponent<kcp2k.KcpTransport>().Port);
    }

    [Fact]
    public void FirstPlayerIsHomeSecondAwayAndGameStartsFrameAfter()
    {
        LoadScene();
        NetworkConnection home = Example.manager.JoinPlayer();
        NetworkConnection away = Example.manager.JoinPlayer();

        // The tag search keeps creation order and skips the summoner prefab, so index 0 is the
        // summoner made first, here the home one.
        GameObject[] summoners = GameObject.FindGameObjectsWithTag("summoner");
        Assert.True(home.identity.GetComponent<PlayerManager>().isHomePlayer);
        Assert.False(away.identity.GetComponent<PlayerManager>().isHomePlayer);
        Assert.Equal(2, summoners.Length);
        Assert.Equal(Example.homeSummonerSpot.position, summoners[0].transform.position);
        Assert.Equal(Example.homeSummonerSpot.rotation, summoners[0].transform.rotation);
        Assert.Equal(home, summoners[0].GetComponent<SummonManager>().connectionToClient);
        Assert.Equal(Example.awaySummonerSpot.position, summoners[1].transform.position);
        Assert.Equal(Example.awaySummonerSpot.rotation, summoners[1].transform.rotation);
        Assert.Equal(away, summoners[1].GetComponent<SummonManager>().connectionToClient);
        Assert.False(GameManager.Instance.isGameOn);

        MonoBehaviour.RunFrame(Example.FrameTime);
        Assert.True(GameManager.Instance.isGameOn);
    }

    [Fact]
    public void WavesSpawnPairsFromEachSidesPrefab()
    {
        StartGame();
        Example.spawner.timeBetweenWaves = 3f;
        List<float> spawnTimes = new List<float>();
        // time counts the frame just run; enemies counted in the same frame all get that frame's
        // time.
        for (float time = Example.FrameTime; time < 19.9f; time += Example.FrameTime)
        {
            MonoBehaviour.RunFrame(Example.FrameTime);
            while (spawnTimes.Count < Spawner.homeEnemies.Count)
            {
                spawnTimes.Add(time);
            }
        }

        // Each wave begins timeBetweenWaves after the last began; waves 1 to 4 bring 5 pairs, 0.5 s
        // apart, and from wave 5 on as many pairs as the wave's number. A wait may take a frame more.
        float waveStart = 2f;
        // i walks spawnTimes: waves 3 s apart start near 2, 5, 8, 11, 14 and 17 s with 5, 5, 5, 5,
        // 5 and 6 spawns, 31 in all; wave 7 would start near 20 s, after the loop stops at 19.9 s.
        int i = 0;
        for (int wave = 1; wave <= 6; wave++, i++)
        {
            Assert.InRange(spawnTimes[i], waveStart, waveStart + 0.05f);
            // The next wave is timed from this wave's actual first spawn, so a late frame does not
            // add up across waves.
            waveStart = spawnTimes[i] + 3f;
            for (int pair = 1; pair < Math.Max(5, wave); pair++, i++)
            {
                Assert.InRange(spawnTimes[i + 1] - spawnTimes[i], 0.5f, 0.55f);
            }
        }
        Assert.Equal(i, spawnTimes.Count);
        // Every spawned enemy is still in the scene, in the same order the tag search gives.
        Assert.Equal(Spawner.homeEnemies, GameObject.FindGameObjectsWithTag("homeEnemy"));
        Assert.Equal(Spawner.awayEnemies, GameObject.FindGameObjectsWithTag("awayEnemy"));
        Assert.All(Spawner.homeEnemies, enemy => Assert.Equal("HomeEnemy", enemy.name));
        Assert.All(Spawner.awayEnemies, enemy => Assert.Equal("AwayEnemy", enemy.name));
        // Each spawn point lies 20 from its first waypoint, so the enemy spawned last has moved at
        // least 0.5 toward it.
        Assert.True(Vector3.Distance(Spawner.homeEnemies.Last().transform.position, HomeWaypoints.points[0].position) < 19.5f);
        Assert.True(Vector3.Distance(Spawner.awayEnemies.Last().transform.position, AwayWaypoints.points[0].position) < 19.5f);
    }

    [Fact]
    public void EnemiesAtPathEndCostLivesUntilASideLoses()
    {
        StringWriter output = new StringWriter();
        // Captures console output so the end-of-game messages can be read.
        Console.SetOut(output);
        StartGame();
        // Runs past the first spawn at about 2 s.
        Run(2.1f);
        GameObject first = Spawner.homeEnemies[0];
        while (GameManager.Instance.homeLives == 3)
        {
            MonoBehaviour.RunFrame(Example.FrameTime);
        }
        // Destroyed objects compare equal to null: the first enemy is gone once the first life is
        // lost.
        Assert.True(first == null);
        Assert.DoesNotContain(first, Spawner.homeEnemies);
        Assert.Equal(2, GameManager.Instance.homeLives);

        while (!Spawner.isGameEnded)
        {
            MonoBehaviour.RunFrame(Example.FrameTime);
        }
        Assert.Equal(0, GameManager.Instance.homeLives);
        // The home player is told first, as it joined first.
        Assert.Contains("Game ended You Lost" + Environment.NewLine + "Game ended You Won!", output.ToString());

        // The wave under way ends; then nothing moves and no new wave comes.
        Run(3f);
        // Positions are snapshot here, and 12 s later every enemy still listed must stand exactly
        // where it stood.
        List<GameObject> left = Spawner.homeEnemies.Concat(Spawner.awayEnemies).ToList();
        List<Vector3> places = left.Select(enemy => enemy.transform.position).ToList();
        Run(12f);
        Assert.All(Spawner.homeEnemies.Concat(Spawner.awayEnemies), enemy => Assert.Equal(places[left.IndexOf(enemy)], enemy.transform.position));
    }

    [Fact]
    public void PoisonAloneKillsEnemyAndPaysItsSide()
    {
        PlayerManager home = StartGame()[0];
        Run(2.1f);
        Enemy enemy = Spawner.homeEnemies[0].GetComponent<Enemy>();
        // The game's end holds the enemies still, so only poison hurts them.
        GameManager.Instance.HandleGameEnd(true);
        float time = 0f;
        // Ends when the enemy is destroyed, so it compares equal to null, or after 30 s; every
        // frame its health bar must show health over maxHealth.
        for (; enemy != null && time < 30f; time += Example.FrameTime)
        {
            MonoBehaviour.RunFrame(Example.FrameTime);
            Assert.Equal(enemy.health / enemy.maxHealth, enemy.healthBar.fillAmount);
        }

        Assert.True(enemy == null);
        // Poison alone kills it between 24.5 and 26.5 s after the game's end.
        Assert.InRange(time, 24.5f, 26.5f);
        // enemy.gameObject is still readable after destruction; the destroyed enemy must have left
        // its side's list.
        Assert.DoesNotContain(enemy.gameObject, Spawner.homeEnemies);
        // Its side's player ends at 115 mana, up from the 100 it starts with.
        Assert.Equal(115, home.currentMana);
    }

    [Fact]
    public void LeftClickSummonsUnitOnFreeNodeOfOwnSide()
    {
        PlayerManager home = StartGame()[0];
        Example.Click(home.connectionToClient, PointerEventData.InputButton.Left);

        // One summon costs 10 of the starting 100 and raises the next summon's cost to 20.
        Assert.Equal((90, 20), (home.currentMana, home.nextSummonMana));
        GameObject unit = Assert.Single(TakenHomeNodes()).GetUnit();
        // The unit is owned by the clicking player's connection.
        Assert.Equal(home.connectionToClient, unit.GetComponent<Turret>().connectionToClient);
    }

    [Fact]
    public void RefusedSummonSpendsNothing()
    {
        PlayerManager home = StartGame()[0];
        // A right click summons nothing and costs nothing.
        Example.Click(home.connectionToClient, PointerEventData.InputButton.Right);
        Assert.Equal((100, 10, 0), (home.currentMana, home.nextSummonMana, TakenHomeNodes().Length));

        // 5 mana is below the 10 that the summon costs.
        home.currentMana = 5;
        Example.Click(home.connectionToClient, PointerEventData.InputButton.Left);
        Assert.Equal((5, 10, 0), (home.currentMana, home.nextSummonMana, TakenHomeNodes().Length));

        // Four nodes a side: the fifth summon finds none free.
        home.currentMana = 1000;
        for (int i = 0; i < 5; i++)
        {
            Example.Click(home.connectionToClient, PointerEventData.InputButton.Left);
        }
        // 1000 minus (10 + 20 + 30 + 40) is 900, the next cost stands at 50, and the fifth click,
        // finding no free node, costs nothing.
        Assert.Equal((900, 50, 4), (home.currentMana, home.nextSummonMana, TakenHomeNodes().Length));
    }

    [Fact]
    public void TurretShootsFirstEnemyOfItsSideUntilNoneIsLeft()
    {
        PlayerManager home = StartGame()[0];
        Example.Click(home.connectionToClient, PointerEventData.InputButton.Left);
        Turret turret = TakenHomeNodes()[0].GetUnit().GetComponent<Turret>();
        // The first home enemy spawns at about 2 s; by 2.6 s the turret has picked it as its
        // target.
        Run(2.6f);
        Enemy target = Spawner.homeEnemies[0].GetComponent<Enemy>();
        Assert.Equal(target.transform, turret.target);

        // The away enemy spawned with it has no turret: only poison hurts it.
        Enemy twin = Spawner.awayEnemies[0].GetComponent<Enemy>();
        List<float> hits = new List<float>();
        List<float> hitTimes = new List<float>();
        for (float time = 0f; time < 2.5f; time += Example.FrameTime)
        {
            // Subtracting the twin's health removes whatever both lose alike, so a rise in the
            // difference is a turret hit on the target.
            float before = twin.health - target.health;
            MonoBehaviour.RunFrame(Example.FrameTime);
            if (twin.health - target.health > before)
            {
                hits.Add(twin.health - target.health - before);
                hitTimes.Add(time);
            }
        }
        // Three shots a second, each two bullets as for a Mirror host.
        Assert.True(hits.Count >= 3);
        // Consecutive hits come 0.26 to 0.42 s apart, around a third of a second.
        Assert.All(hitTimes.Zip(hitTimes.Skip(1)), times => Assert.InRange(times.Second - times.First, 0.26f, 0.42f));
        // Each hit equals two bullets' damage, to three decimal places.
        Assert.All(hits, hit => Assert.Equal(2f * turret.attackDamage, hit, 3));
        Vector3 pivot = turret.rotatePivot.rotation.eulerAngles;
        float yaw = Quaternion.LookRotation(target.transform.position - turret.transform.position).eulerAngles.y;
        // The pivot only turns about y.
        Assert.Equal((0f, 0f), (pivot.x, pivot.z));
        // The pivot eases toward its target, trailing it by a few degrees as it passes close by.
        Assert.InRange(pivot.y, yaw - 8f, yaw + 8f);

        // A copy is walked, as destroyed enemies leave Spawner.homeEnemies, as checked in the
        // poison test.
        foreach (GameObject enemy in Spawner.homeEnemies.ToArray())
        {
            enemy.GetComponent<Enemy>().HandleDestroyEnemy();
        }
        Run(0.5f);
        // Within 0.5 s of every home enemy being destroyed, the turret drops its target.
        Assert.True(turret.target == null);
    }
}
