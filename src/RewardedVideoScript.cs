/*
 * Shows a rewarded video when the ad service has one ready, raising RewardedVideoStarted with true
 * first and then RewardedVideoFinishedEvent with the service's success flag once the ad closes.
 */
using System;
using UnityEngine;

/// <summary>
/// The game-over banner's video button.
/// </summary>
public class RewardedVideoScript : MonoBehaviour {

    public static event Action<bool> RewardedVideoStarted;
    public static event Action<bool> RewardedVideoFinishedEvent;

    public void ShowRewardedVideo() {
        if (!AdsManager.Instance.HasRewardedVideo()) {
            return;
        }

        if (RewardedVideoStarted != null) {
            RewardedVideoStarted(true);
        }

        AdsManager.Instance.ShowRewardedVideo((success) => {
            if (RewardedVideoFinishedEvent != null) {
                RewardedVideoFinishedEvent(success);
            }
        });
    }
}
