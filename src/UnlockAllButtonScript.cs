/*
 * Shows the unlock-all button only if SpikeSelectionScript.UnlockAllAvailable allows it at start,
 * and hides it when UnlockAllPurchasedEvent fires. A click buys UnlockAll when online, stores and
 * saves the AllUnlocked flag, then raises AllUnlockedEvent.
 */
using System;
using UnityEngine;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAExtendedPlayerPrefs;
using QUADETRA.QUADETRAUtils;
using QUADETRA.POAIAP;

/// <summary>
/// The unlock-all button: shown only while SpikeSelectionScript allows it.
/// </summary>
public class UnlockAllButtonScript : MonoBehaviour {

    public static event Action AllUnlockedEvent;

    public SpikeSelectionScript spikeSelection;

    void Start() {
        gameObject.SetActive(spikeSelection.UnlockAllAvailable());
    }

    void OnEnable() {
        // Paired with OnDisable, so hiding the button in Start or Hide also ends its subscription.
        SpikeSelectionScript.UnlockAllPurchasedEvent += Hide;
    }

    void OnDisable() {
        SpikeSelectionScript.UnlockAllPurchasedEvent -= Hide;
    }

    void Hide() {
        gameObject.SetActive(false);
    }

    public void UnlockAllClicked() {
        Cockpit.WillLeaveForActions();
        if (!Utils.IsOnline) {
            Cockpit.ShowNoConnectivityDialog(null);
            return;
        }

        IAP.Purchase(IAPProductEnum.UnlockAll, (success) => {
            if (success) {
                ExtendedPlayerPrefs.SetBool("AllUnlocked", true);
                ExtendedPlayerPrefs.Flush();
                if (AllUnlockedEvent != null) {
                    AllUnlockedEvent();
                }
            }
        });
    }
}
