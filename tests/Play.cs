// Helpers that start the game as the example does, in a temporary prefs folder of the test's own.
using System;
using System.Collections.Generic;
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

public static class Run
{
    public static GameObject Runner { get { return GameObject.FindGameObjectWithTag("MainSpike"); } }

    /// <summary>Every tier of the scene's ObsticleManager draws from these layout ids only.</summary>
    public static ObsticleManager Gates(params int[] ids)
    {
        ObsticleManager manager = GameObject.FindGameObjectWithTag("ObsticleManager").GetComponent<ObsticleManager>();
        manager.veryEasyGateIds = manager.easyGateIds = manager.mediumGateIds = manager.hardGateIds = manager.veryHardGateIds = ids;
        manager.rareMediumGateIds = manager.rareHardGateIds = manager.vcGateIds = manager.vc2GateIds = ids;
        return manager;
    }

    public static int Score { get { return int.Parse(Play.Text("ScoreLabel")); } }

    /// <summary>Runs frames until the condition holds or the seconds are up.</summary>
    public static bool Until(System.Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            if (condition()) return true;
            Host.Frame();
        }
        return condition();
    }

    /// <summary>Puts the first active object with that tag onto the runner, as if the runner ran into it.</summary>
    public static void Touch(string tag)
    {
        GameObject target = Host.Objects.Find(o => o.tag == tag && o.activeInHierarchy);
        target.transform.position = Runner.transform.position;
        Host.Frame();
    }

    public static List<GameObject> Active(string tag)
    {
        return Host.Objects.FindAll(o => o.tag == tag && o.activeInHierarchy);
    }
}
