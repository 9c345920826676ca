/*
 * Shows the end-of-game popup with one of three buttons. A high score shows the share button.
 * Otherwise a saved games-played counter is increased, and from the third game on the video button
 * appears if a rewarded video is ready, or the more-games button if not. Starting a rewarded video
 * fires the Disappear trigger.
 */
using UnityEngine;
using QUADETRA.QUADETRAExtendedPlayerPrefs;
using QUADETRA.QUADETRACockpit;

public class BatScript : MonoBehaviour {

    //rv bat
    public GameObject shareButton;
    public GameObject videoButton;
    public GameObject moreGamesButton;

    void Start() {
        ShowBat(GameDataManager.Instance.highScoreReached);
    }

    void OnEnable() {
        RewardedVideoScript.RewardedVideoStarted += RewardedVideoStarted;
    }

    void OnDisable() {
        RewardedVideoScript.RewardedVideoStarted -= RewardedVideoStarted;
    }

    void RewardedVideoStarted(bool started) {
        HideBat();
    }

    public void ShowBat(bool isHighScore) {

        if (isHighScore) {
            moreGamesButton.SetActive(false);
            videoButton.SetActive(false);
            shareButton.SetActive(true);

            GetComponent<Animator>().SetTrigger("Appear");
        }
        else {

            // The counter persists across runs and is flushed at the end of this branch, so each
            // non-high-score game counts once.
            int gamesPlayed = ExtendedPlayerPrefs.GetInt("GamesPlayed", 0);
            gamesPlayed++;

            if (gamesPlayed >= 3) {

                if (AdsManager.Instance.HasRewardedVideo()) {
                    // The counter resets only when the video offer is actually shown, so the next
                    // offer needs three more games.
                    gamesPlayed = 0;

                    shareButton.SetActive(false);
                    moreGamesButton.SetActive(false);
                    videoButton.SetActive(true);

                    GetComponent<Animator>().SetTrigger("Appear");
                }
                else {
                    // With no video ready, the counter is stepped back so that the next game
                    // checks again. Example: saved 2, raised to 3, lowered to 2 and saved. This
                    // path fires no Appear trigger.
                    gamesPlayed--;

                    shareButton.SetActive(false);
                    moreGamesButton.SetActive(true);
                    videoButton.SetActive(false);
                }
            }

            ExtendedPlayerPrefs.SetInt("GamesPlayed", gamesPlayed);
            ExtendedPlayerPrefs.Flush();
        }
    }

    public void HideBat() {
        GetComponent<Animator>().SetTrigger("Disappear");
    }
}
