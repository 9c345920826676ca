// Stand-ins for the outside services the game talks to: the ad service (AdsManager), the
// leaderboard service (GameServices) and the prefs backup service (PrefsBackup). The ad and
// leaderboard services are not rebuilt; the backup service writes a real file.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using QUADETRA;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAUtils;

public static class AdsManagerEventHandler
{
    public static event Action<bool> InterstitialWillShowSimpleEvent;
    public static event Action InterstitialDismissedSimpleEvent;

    internal static void WillShow() { if (InterstitialWillShowSimpleEvent != null) InterstitialWillShowSimpleEvent(true); }
    internal static void Dismissed() { if (InterstitialDismissedSimpleEvent != null) InterstitialDismissedSimpleEvent(); }
}

/// <summary>No ads are shown here: an ad is "up" for a second of real time, then closes.</summary>
public class AdsManager : SyncObject<AdsManager>
{
    public const float AdSeconds = 1f;

    /// <summary>Whether a rewarded video is ready; the host or a test may change it.</summary>
    public bool rewardedVideoReady = true;

    public string Showing { get; private set; }

    public AdsManager()
    {
        Host.Resetting += () => { Showing = null; rewardedVideoReady = true; };
    }

    public void ShowInterstitial(POPs placement)
    {
        if (Cockpit.AdsFree) return;
        AdsManagerEventHandler.WillShow();
        Show("interstitial", AdsManagerEventHandler.Dismissed);
    }

    public bool AdIsShowing() { return Showing != null; }

    public bool HasRewardedVideo() { return rewardedVideoReady; }

    /// <summary>A shown video is used up: the network has no next one loaded yet.</summary>
    public void ShowRewardedVideo(Action<bool> callback)
    {
        rewardedVideoReady = false;
        Show("rewarded video", () => callback(true));
    }

    void Show(string kind, Action closed)
    {
        Showing = kind;
        float end = Time.realtimeSinceStartup + AdSeconds;
        Host.frameHooks.Add(() =>
        {
            if (Time.realtimeSinceStartup < end) return true;
            Showing = null;
            closed();
            return false;
        });
    }
}

public enum AndroidLeaderboards { Main }

/// <summary>The leaderboard service is not rebuilt: it keeps the best score posted to each board.</summary>
public class GameServices : SyncObject<GameServices>
{
    readonly Dictionary<AndroidLeaderboards, int> best = new Dictionary<AndroidLeaderboards, int>();

    public GameServices()
    {
        Host.Resetting += best.Clear;
    }

    public void PostScore(int score, AndroidLeaderboards board)
    {
        if (!best.ContainsKey(board) || best[board] < score) best[board] = score;
    }

    public int GetBestScore(AndroidLeaderboards board)
    {
        int score;
        return best.TryGetValue(board, out score) ? score : 0;
    }
}

public enum PrefsBackupTypes { INT, BOOL }

/// <summary>Backs the listed keys up to a file in persistentDataPath and puts them back.</summary>
public class PrefsBackup
{
    readonly Dictionary<string, PrefsBackupTypes> keys;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs-backup.txt"); } }

    public PrefsBackup(Dictionary<string, PrefsBackupTypes> keys) { this.keys = keys; }

    /// <summary>Writes the value of each listed key that the prefs hold.</summary>
    public void Backup()
    {
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, PrefsBackupTypes> key in keys)
            if (PlayerPrefs.HasKey(key.Key)) lines.Add(key.Key + "\t" + PlayerPrefs.GetInt(key.Key));
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(FilePath, lines);
    }

    /// <summary>Puts the backed-up values of the listed keys back into the prefs and saves.</summary>
    public void Restore()
    {
        if (!File.Exists(FilePath)) return;
        foreach (string line in File.ReadAllLines(FilePath))
        {
            string[] parts = line.Split('\t');
            PrefsBackupTypes type;
            if (!keys.TryGetValue(parts[0], out type)) continue;
            int value = int.Parse(parts[1]);
            PlayerPrefs.SetInt(parts[0], type == PrefsBackupTypes.BOOL ? (value != 0 ? 1 : 0) : value);
        }
        PlayerPrefs.Save();
    }
}
