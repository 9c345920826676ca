// The host's part: starts the game at LoadingScene, takes the player's input as lines on stdin
// and prints the screen as text after each line. The prefs live in ~/.spike-runner (or in the
// folder that SPIKE_RUNNER_DATA names).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using QUADETRA.QUADETRANative;

/// <summary>
/// Runs the game as a text session driven by stdin. Main prepares the host with the data folder,
/// registers the scene builders, loads the first scene and prints it, then handles one command per
/// line until the host has quit or input ends, and saves the prefs once at the end. Command turns a
/// line's words into a host action or returns the reason it refused. Screen then renders the
/// current state again as lines of text. The static fields paused and sharesShown are shared
/// between the two, so a pause or an already printed share outlives a single command.
/// </summary>
public static class Program
{
    public static void Main()
    {
        string data = Environment.GetEnvironmentVariable("SPIKE_RUNNER_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".spike-runner");
        // The order matters: the host is reset before the scenes are registered, and LoadScene can
        // only find a name that Register has already added.
        Host.Reset(data);
        Scenes.Register();
        Host.LoadScene("LoadingScene");
        Console.WriteLine(Screen());

        string line;
        // HasQuit is tested before ReadLine, so no further line is read after a command quits the
        // app.
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
        {
            // Blank lines get no echo and no redraw; a line with text always gets a redraw,
            // whether or not it was refused.
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line);
            // The line is trimmed and empty entries are dropped, so "tap  10   20" gives three
            // words and words[0] is never empty.
            string error = Command(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (error != null) Console.WriteLine("! " + error);
            Console.WriteLine(Screen());
        }
        // Reached both on quit and at end of input, so prefs changed during the session are
        // written either way.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Set by "pause" and cleared by "resume"; while it is set, Command refuses every other word
    /// and Screen shows the background note.
    /// </summary>
    static bool paused;
    /// <summary>
    /// Counts the activity calls already printed as shares, so each share appears once and not on
    /// every later redraw.
    /// </summary>
    static int sharesShown;

    /// <summary>Runs one input line; returns why it was skipped, or null.</summary>
    public static string Command(string[] words)
    {
        // n[i] is word i as a number; n[0] stays 0, and a word that fails to parse also leaves 0,
        // so "tap a b" taps at (0, 0).
        float[] n = new float[words.Length];
        for (int i = 1; i < words.Length; i++) float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]);
        DialogManager dialog = UnityEngine.Object.FindObjectOfType<DialogManager>();
        // The pause check comes first, so a paused app reports the pause even when a dialog or ad
        // is also up.
        if (paused && words[0] != "resume") return "the app is in the background until resume";
        if (words[0] == "tap" || words[0] == "drag" || words[0] == "press")
        {
            if (dialog != null && dialog.IsOpen) return "the dialog takes the touch";
            if (AdsManager.Instance.AdIsShowing()) return "the ad takes the touch";
        }
        switch (words[0])
        {
            // A bare "wait" runs 1; "wait 2.5" runs 2.5.
            case "wait": Host.Run(n.Length > 1 ? n[1] : 1); return null;
            case "tap":
                // Both coordinates are needed; "tap 100" falls through to the centre, (540, 960)
                // on the 1080x1920 screen set by Scenes.
                if (words.Length >= 3) Host.Tap(n[1], n[2]);
                else Host.Tap(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
                return null;
            case "drag":
                if (words.Length < 3) return "drag needs X1 X2";
                // The drag runs at a fixed height: 1920 / 2 + 200 = 1160.
                Host.Drag(n[1], n[2], UnityEngine.Screen.height / 2f + 200);
                return null;
            case "back": Host.Back(); Host.Frame(); return null;
            case "press":
                // A bare "press" gives "no active button " with nothing after it.
                if (words.Length < 2 || !Host.Press(words[1])) return "no active button " + (words.Length < 2 ? "" : words[1]);
                Host.Frame();
                return null;
            case "answer":
                if (dialog == null || !dialog.IsOpen || words.Length < 2) return "no dialog to answer";
                // The index is checked as a float and then truncated, so "answer 1.5" passes with
                // two buttons and answers button 1.
                if (n[1] < 0 || n[1] >= dialog.buttons.Length) return "the dialog has no button " + words[1];
                dialog.Answer((int)n[1]);
                // No frame is run when the answer quit the app.
                if (!Host.HasQuit) Host.Frame();
                return null;
            case "pause": paused = true; Host.Pause(true); return null;
            case "resume": paused = false; Host.Pause(false); Host.Frame(); return null;
            case "offline": Application.internetReachability = NetworkReachability.NotReachable; return null;
            case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; return null;
        }
        return "unknown command " + words[0];
    }

    /// <summary>The screen as text: the scene, an open dialog or ad, each visible Text and button.</summary>
    public static string Screen()
    {
        List<string> lines = new List<string>();
        lines.Add("== " + (Host.HasQuit ? "quit" : Host.Scene) + " ==");
        // After quitting, only the header line is printed.
        if (Host.HasQuit) return lines[0];
        DialogManager dialog = UnityEngine.Object.FindObjectOfType<DialogManager>();
        if (dialog != null && dialog.IsOpen)
        {
            string answers = "";
            // Each answer carries its index, which is the number "answer" expects.
            for (int i = 0; i < dialog.buttons.Length; i++) answers += " [" + i + " " + dialog.buttons[i] + "]";
            lines.Add("dialog: " + dialog.title + " - " + dialog.message + answers);
        }
        if (AdsManager.Instance.AdIsShowing()) lines.Add("ad: " + AdsManager.Instance.Showing);
        // Starts at the first call not yet printed and advances sharesShown past every new call on
        // the current activity.
        for (List<KeyValuePair<string, object[]>> started = AndroidJavaClass.currentActivity.calls; sharesShown < started.Count; sharesShown++)
        {
            // The first argument of each recorded call is taken as the intent; its first putExtra
            // call's second argument is the shared text.
            AndroidJavaObject intent = (AndroidJavaObject)started[sharesShown].Value[0];
            lines.Add("share: " + intent.calls.Find(c => c.Key == "putExtra").Value[1].ToString().Replace("\n", " "));
        }
        if (paused) lines.Add("(in the background)");
        if (Time.timeScale == 0) lines.Add("(time stopped)");

        List<string> buttons = new List<string>();
        foreach (GameObject go in Host.Objects)
        {
            if (!go.activeInHierarchy) continue;
            Vector3 at = go.transform.position;
            Text text = go.GetComponent<Text>();
            // Texts more than half a screen width from the centre (beyond 540 either way) are left
            // out, which hides skins scrolled off to the sides.
            if (text != null && Mathf.Abs(at.x) <= UnityEngine.Screen.width / 2f)
            {
                SpikeSwipeScript skin = go.transform.parent == null ? null : go.transform.parent.GetComponent<SpikeSwipeScript>();
                // A non-zero x is appended as "@x"; "[locked]" comes from a SpikeSwipeScript on
                // the parent; the skull label also reports whether its colour is white.
                lines.Add(go.name + ": " + text.text.Replace("\n", " ") + (at.x != 0 ? " @" + at.x : "") + (skin != null && skin.isLocked ? " [locked]" : "")
                    + (go.name == "SkullLabel" ? (text.color == Color.white ? " (white)" : " (black)") : ""));
            }
            // Button names are gathered from every active object, whether or not its text was
            // within the visible range.
            if (go.GetComponent<Button>() != null) buttons.Add(go.name);
            if (go.GetComponent<RectTransform>() != null && go.name == "LoadingBar")
                lines.Add("LoadingBar: " + Mathf.RoundToInt(go.GetComponent<RectTransform>().sizeDelta.x) + " of 688");
            // The signs are built tilted 90 degrees on x; one counts as unfolded once that tilt is
            // 5 degrees or less.
            if (go.name.EndsWith("SkinSign") && go.transform.rotation.eulerAngles.x <= 5) lines.Add(go.name + " unfolded");
            if (go.tag == "MainSpike") lines.Add("runner at " + at);
            if (go.tag == "BackgroundHelper" && go.GetComponent<AudioSource>().clip != null) lines.Add("music: " + go.GetComponent<AudioSource>().clip.name);
            // && binds tighter than ||: anything tagged Obsticle... except the manager, or
            // anything tagged Collectible....
            if (go.tag.StartsWith("Obsticle") && go.name != "ObsticleManager" || go.tag.StartsWith("Collectible"))
                lines.Add("  " + go.name + " at " + at);
            Animator animator = go.GetComponent<Animator>();
            // Only these four objects report an animation, and only the most recent trigger set on
            // them.
            if (animator != null && animator.triggers.Count > 0 && (go.name == "Banner" || go.name == "TutorialContainer" || go.name == "HighScorePopUp" || go.name == "Head"))
                lines.Add(go.name + " animation: " + animator.triggers[animator.triggers.Count - 1]);
        }
        lines.Add("buttons: " + string.Join(", ", buttons));
        return string.Join("\n", lines);
    }
}
