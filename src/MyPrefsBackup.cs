/*
 * Static wrapper around a single PrefsBackup, created in the static constructor from a fixed table
 * of seven pref keys and their stored types. Backup and Restore forward to that instance, and
 * Restore then raises OnRestoreCallback so listeners can reread the restored values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyPrefsBackup
{
    public static event Action OnRestoreCallback;

    public const string PREF_HIGH_SCORE = "HighScore";
    public const string PREF_SPIKES_UNLOCKED = "SpikesUnlocked";
    public const string PREF_MY_SKULLS = "MySkullAmount";
    public const string SPIKE_GEMDOUBLER = "CoinDoubler";
    public const string SPIKE_DOUBLELIVES = "Revenant";
    public const string SPIKE_IMRICH = "ImRich";
    public const string SPIKE_ALLUNLOCKED = "AllUnlocked";

    private static PrefsBackup prefsBackup;

    static MyPrefsBackup()
    {
        // Only keys listed here are backed up and restored; each type must match how the pref is
        // actually stored (six INT, one BOOL).
        Dictionary<string, PrefsBackupTypes> keys = new Dictionary<string, PrefsBackupTypes>() {
            { PREF_HIGH_SCORE, PrefsBackupTypes.INT },
            { PREF_SPIKES_UNLOCKED, PrefsBackupTypes.INT },
            { PREF_MY_SKULLS, PrefsBackupTypes.INT },
            { SPIKE_GEMDOUBLER, PrefsBackupTypes.INT },
            { SPIKE_DOUBLELIVES, PrefsBackupTypes.INT },
            { SPIKE_IMRICH, PrefsBackupTypes.INT },
            { SPIKE_ALLUNLOCKED, PrefsBackupTypes.BOOL }
        };

        prefsBackup = new PrefsBackup(keys);
    }

    public static void Backup()
    {
        prefsBackup.Backup();
    }

    public static void Restore()
    {
        prefsBackup.Restore();

        // The null check lets Restore run with no subscribers without throwing.
        if (OnRestoreCallback != null) OnRestoreCallback();
    }

}
