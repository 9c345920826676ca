// Helpers that start the game as the example does, in a temporary prefs folder of the test's own.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>Starts over with empty prefs (or the given ones) and the example's scenes.</summary>
    public static string Fresh(params (string key, int value)[] prefs)
    {
        string folder = Path.Combine(Path.GetTempPath(), "spike-runner-tests", Guid.NewGuid().ToString("N"));
        Host.Reset(folder);
        foreach ((string key, int value) in prefs) PlayerPrefs.SetInt(key, value);
        Scenes.Register();
        return folder;
    }

    /// <summary>Loads the game and waits until the main menu is up.</summary>
    public static void ToMainMenu(params (string key, int value)[] prefs)
    {
        Fresh(prefs);
        Host.LoadScene("LoadingScene");
        Host.Run(2);
        Assert.Equal("MainMenuScene", Host.Scene);
    }

    /// <summary>From the main menu, presses Play and waits until the run has begun.</summary>
    public static SpikeMovementScript ToRun(params (string key, int value)[] prefs)
    {
        ToMainMenu(prefs);
        Assert.True(Host.Press("Play"));
        Host.Run(1);
        Assert.Equal("GameScene", Host.Scene);
        return Find<SpikeMovementScript>("MainSpike");
    }

    public static T Find<T>(string name) where T : class
    {
        GameObject go = Host.Objects.Find(o => o.name == name);
        return go == null ? null : go.GetComponent<T>();
    }

    public static string Text(string name) { return Find<UnityEngine.UI.Text>(name).text; }

    public static bool Active(string name)
    {
        GameObject go = Host.Objects.Find(o => o.name == name);
        return go != null && go.activeInHierarchy;
    }
}
