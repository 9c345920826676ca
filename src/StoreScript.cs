/*
 * Opens and closes the shop canvas, raising a static event after each activation change, and runs
 * two billing flows through IAP. A skull-pack purchase goes ahead only when online, and on success
 * reports skullPackAmount through PurchaseCompletedEvent for listeners to credit. A restore sets
 * the prefs or ads-free state for each returned product, saves once, then raises ProductsRestored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAExtendedPlayerPrefs;
using QUADETRA.QUADETRAUtils;
using QUADETRA.POAIAP;

/// <summary>
/// The shop canvas: opens and closes, sells a skull pack and restores purchases.
/// </summary>
public class StoreScript : MonoBehaviour {

    public static event Action ShopOpenEvent;
    public static event Action CloseShopEvent;
    public static event Action ProductsRestored;
    public static event Action<int> PurchaseCompletedEvent;

    /// <summary>
    /// Number of skulls reported for each successful skull-pack purchase; as a public field, it can
    /// be changed in the inspector.
    /// </summary>
    public int skullPackAmount = 1000;

    public void OpenStore() {
        gameObject.SetActive(true);
        if (ShopOpenEvent != null) {
            ShopOpenEvent();
        }
    }

    public void CloseStore() {
        gameObject.SetActive(false);
        if (CloseShopEvent != null) {
            CloseShopEvent();
        }
    }

    public void BuySkullPack() {
        Cockpit.WillLeaveForActions();
        if (!Utils.IsOnline) {
            Cockpit.ShowNoConnectivityDialog(null);
            return;
        }

        IAP.Purchase(IAPProductEnum.SkullPack, (success) => {
            // A failed or cancelled purchase raises nothing, so listeners are only told of paid
            // packs.
            if (success && PurchaseCompletedEvent != null) {
                PurchaseCompletedEvent(skullPackAmount);
            }
        });
    }

    /// <summary>
    /// Sets for each owned product the pref that its purchase sets.
    /// </summary>
    public void RestorePurchases() {
        Cockpit.WillLeaveForActions();
        // Unlike BuySkullPack, no connectivity check runs before the restore.
        IAP.RestorePurchases((owned) => {
            foreach (IAPProductEnum product in owned) {
                switch (product) {
                    case IAPProductEnum.RemoveAds:
                        Cockpit.AdsFreeAcquired();
                        break;
                    case IAPProductEnum.DiamondDoubler:
                        ExtendedPlayerPrefs.SetInt("CoinDoubler", 1);
                        break;
                    case IAPProductEnum.Revenant:
                        ExtendedPlayerPrefs.SetInt("Revenant", 1);
                        break;
                    case IAPProductEnum.ImRich:
                        ExtendedPlayerPrefs.SetInt("ImRich", 1);
                        break;
                    // UnlockAll grants what the other cases grant plus SpecialMusic and
                    // AllUnlocked; SkullPack matches no case and is passed over.
                    case IAPProductEnum.UnlockAll:
                        Cockpit.AdsFreeAcquired();
                        ExtendedPlayerPrefs.SetInt("CoinDoubler", 1);
                        ExtendedPlayerPrefs.SetInt("SpecialMusic", 1);
                        ExtendedPlayerPrefs.SetInt("Revenant", 1);
                        ExtendedPlayerPrefs.SetInt("ImRich", 1);
                        ExtendedPlayerPrefs.SetBool("AllUnlocked", true);
                        break;
                }
            }
            // Saved once after the loop, even for an empty list, before listeners are told.
            ExtendedPlayerPrefs.Flush();

            if (ProductsRestored != null) {
                ProductsRestored();
            }
        });
    }
}
