/*
 * Starts the player, records the splash canvas's alpha on each engine step while it exists, then
 * checks that the splash faded in and out and that the hub replaced it. A second move to the hub
 * must still leave one GeneralManager and one AppStart entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerStartTests
{
    [Fact]
    public void SplashFadesInAndOutThenTheHubLoads()
    {
        using var h = new Harness();
        GeneralTracker.trackedStart = false;
        PlayerScenes.Start();
        var alphas = new List<float>();
        for (int i = 0; i < 60 * 6; i++)
        {
            EngineHost.Step();
            var splash = h.Find("SplashCanvas");
            if (splash != null) alphas.Add(splash.GetComponent<CanvasGroup>().alpha);
        }
        Assert.Contains(alphas, a => a > 0.99f);
        Assert.True(alphas[alphas.Count - 1] < 0.01f);
        Assert.True(SceneManager.GetSceneByName("hub").isLoaded);
        Assert.False(SceneManager.GetSceneByName("splash").isLoaded);
        TorradorSceneManager.GetInstance().TransitionTo("hub");
        h.Run("wait 2");
        Assert.Single(Object.FindObjectsOfType<GeneralManager>());
        // Splitting the log on AppStart and skipping the first piece counts its occurrences, so
        // exactly one is expected.
        Assert.Single(h.Log.ToString().Split("AppStart").Skip(1));
        Assert.Equal(-1, Screen.sleepTimeout);
    }
}
