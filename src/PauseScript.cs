/*
 * Freezes the game by setting Time.timeScale to 0, showing a pause screen and pausing the object
 * tagged MainSpike. A tap on the shown screen undoes all three. Pausing only happens while
 * pauseEnabled is true. It is also triggered by the quit button and by an interstitial ad that is
 * about to show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRACockpit;

public class PauseScript : MonoBehaviour
{
    public Text pauseText;
    public GameObject pauseScreen;
    public bool pauseEnabled;
    /// <summary>
    /// Blocks the tap resume in Update. It is set while an interstitial shows and cleared when the
    /// interstitial is dismissed.
    /// </summary>
    private bool tapped;
    private int countdown = 3;

    /// <summary>
    /// Each subscription is removed again in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        AdsManagerEventHandler.InterstitialWillShowSimpleEvent += InterstitialWillShow;
        AdsManagerEventHandler.InterstitialDismissedSimpleEvent += InterstitialDismissed;
        ExitScript.QuitButtonPressedEvent += PauseGame;
    }

    public void PauseGame()
    {
        if (pauseEnabled)
        {
            countdown = 3;
            Time.timeScale = 0;
            pauseScreen.SetActive(true);
            pauseText.text = "TAP TO\nCONTINUE";
            GameObject.FindGameObjectWithTag("MainSpike").GetComponent<SpikeMovementScript>().SetPauseSpike(true);
        }

    }

    private void InterstitialDismissed()
    {
        tapped = false;
        if (pauseScreen.activeSelf)
        {
            // Freezes time again if the pause screen is still up after the ad.
            Time.timeScale = 0;
        }
    }

    private void InterstitialWillShow(bool willShow)
    {
        if (willShow && pauseEnabled)
        {
            tapped = true;
            PauseGame();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (pauseScreen.activeSelf && Input.GetMouseButtonDown(0) && !tapped)
        {
            tapped = true;
            pauseScreen.SetActive(false);
            tapped = false;
            Time.timeScale = 1;
            GameObject.FindGameObjectWithTag("MainSpike").GetComponent<SpikeMovementScript>().SetPauseSpike(false);
        }
    }

    private IEnumerator StartCountDown()
    {
        while (countdown > 0)
        {
            if (SyncObject<AdsManager>.Instance.AdIsShowing())
            {
                PauseGame();
            }
            pauseText.text = countdown.ToString();
            yield return StartCoroutine(WaitForRealSeconds(0.4f));
            countdown--;
        }
        pauseScreen.SetActive(false);
        tapped = false;
        Time.timeScale = 1;
        GameObject.FindGameObjectWithTag("MainSpike").GetComponent<SpikeMovementScript>().SetPauseSpike(false);
    }

    private void OnDisable()
    {
        AdsManagerEventHandler.InterstitialWillShowSimpleEvent -= InterstitialWillShow;
        AdsManagerEventHandler.InterstitialDismissedSimpleEvent -= InterstitialDismissed;
        ExitScript.QuitButtonPressedEvent -= PauseGame;
    }

    private IEnumerator WaitForRealSeconds(float time)
    {
        // Uses real time because Time.timeScale is 0 while paused, which would stall a scaled
        // wait.
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}
