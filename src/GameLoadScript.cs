/*
 * Drives the boot screen. Awake stores a session counter capped at 2, sets 60 fps, restores the
 * saved volume, attaches handlers to Cockpit's progress and initialized events and then reads
 * Cockpit.Instance. Each progress event restarts an interpolation of the loading bar's width from
 * its current size toward that percentage of the full width, and Update advances it. When
 * initialization is reported, an interstitial is requested and MainMenuScene is loaded.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using QUADETRA;
using QUADETRA.QUADETRAExtendedPlayerPrefs;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRACockpit;

public class GameLoadScript : MonoBehaviour
{
    const float LOADING_BAR_SIZE = 688f;

    [SerializeField]
    RectTransform loadingBar;

    Vector2 startSize;
    Vector2 endSize;

    /// <summary>
    /// Starts at 1 so Update leaves the bar alone until the first progress event resets it.
    /// </summary>
    float lerpTime = 1f;

    void Awake()
    {
        // Stored values stay in 0..2: a fresh install reads 0 and saves 1, and from 2 on nothing
        // is written.
        int sessionNumber = ExtendedPlayerPrefs.GetInt("SessionNumber", 0);
        if (sessionNumber < 2)//to avoid reaching giant numbers
        {
            sessionNumber++;
            ExtendedPlayerPrefs.SetInt("SessionNumber",sessionNumber);
            ExtendedPlayerPrefs.Flush();
        }

        Application.targetFrameRate= 60;
        // The saved float becomes the volume; when none exists the current volume is kept.
        AudioListener.volume = ExtendedPlayerPrefs.GetFloat("SoundOn",AudioListener.volume);

        Cockpit.OnInitialized += Cockpit_OnInitialized;
        Cockpit.OnProgress += Cockpit_OnProgress;

        Cockpit cockpit = Cockpit.Instance;

        startSize = new Vector3(0, loadingBar.sizeDelta.y);
        endSize = new Vector3(0, loadingBar.sizeDelta.y);
    }

    void Start()
    {
    }

    void Cockpit_OnProgress (int progress, string arg2)
    {
        // Restarting from the bar's present width lets a new event arriving mid-animation continue
        // smoothly instead of jumping.
        lerpTime = 0;
        startSize = loadingBar.sizeDelta;
        // progress is a percentage of the full bar. For example, 50 gives 50/100 × 688 = 344 wide.
        endSize = new Vector3(progress / 100f * LOADING_BAR_SIZE, loadingBar.sizeDelta.y);
    }

    void Cockpit_OnInitialized ()
    {
        AdsManager.Instance.ShowInterstitial(POPs.L);
        SceneManager.LoadScene("MainMenuScene");
    }

    void Update()
    {
        if(lerpTime<1)
        {
            // At 8× unscaled time the slide takes about 0.125 s and keeps running when timeScale
            // is 0; Vector2.Lerp clamps t, so overshooting 1 is harmless.
            lerpTime += Time.unscaledDeltaTime *8;
            loadingBar.sizeDelta = Vector2.Lerp(startSize, endSize, lerpTime);
        }
    }
}
