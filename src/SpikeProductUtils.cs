/*
 * Opens the Android share chooser: builds an ACTION_SEND Intent of type text/plain whose
 * EXTRA_TEXT is the given text, a newline and a fixed link, then starts it from Unity's current
 * activity.
 */
using UnityEngine;

public class SpikeProductUtils
{
    public static void ShowInviteView(string inviteText)
    {
        string link = "http://shortlink.example/invite";

        using AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        using AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        // Each setter returns the Intent itself as a new Java reference; disposing it frees only
        // that extra reference.
        intentObject.Call <AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND")).Dispose();
        intentObject.Call <AndroidJavaObject>("setType", "text/plain").Dispose();
        intentObject.Call <AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), inviteText + "\n"+link).Dispose();
        using AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // The using declarations dispose their objects when the method ends, after this call.
        currentActivity.Call("startActivity", intentObject);

    }
}
