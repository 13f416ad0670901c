using System;
using Mirror;
using UnityEngine;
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

    [Theory]
    [InlineData("9000", 9000)]
    [InlineData(null, 7777)]
    [InlineData("abc", 7777)]
    public void ServerTakesPortFromEnvironment(string port, int expected)
    {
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

        GameObject[] summoners = GameObject.FindGameObjectsWithTag("summoner");
        Assert.True(home.identity.GetComponent<PlayerManager>().isHomePlayer);
        Assert.False(away.identity.GetComponent<PlayerManager>().isHomePlayer);
        Assert.Equal(2, summoners.Length);
        Assert.Equal(Example.homeSummonerSpot.position, summoners[0].transform.position);
        Assert.Equal(home, summoners[0].GetComponent<SummonManager>().connectionToClient);
        Assert.Equal(Example.awaySummonerSpot.position, summoners[1].transform.position);
        Assert.Equal(away, summoners[1].GetComponent<SummonManager>().connectionToClient);
        Assert.False(GameManager.Instance.isGameOn);

        MonoBehaviour.RunFrame(Example.FrameTime);
        Assert.True(GameManager.Instance.isGameOn);
    }
}
