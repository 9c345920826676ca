/*
 * Keeps the skull balance in ExtendedPlayerPrefs under SKULL_AMOUNT and mirrors it in a label.
 * Collecting adds to the balance and plays a sound. MakePurchase subtracts only when the balance
 * covers the amount. Store purchases add, flush and back up the prefs, and a restore redraws the
 * label. Opening the shop hides the shop button, and closing it restores the state last passed to
 * SetShopButton.
 */
using UnityEngine;
using UnityEngine.UI;
using QUADETRA.QUADETRAExtendedPlayerPrefs;

public class SkullCounterScript : MonoBehaviour {

    public const string SKULL_AMOUNT = "MySkullAmount";

    private AudioSource CoinCollect;
    public Text skullLabel;
    public GameObject shopButton;
    public GameObject shopCanvas;

    /// <summary>
    /// Holds the last state given to SetShopButton; ShopClosed reapplies it.
    /// </summary>
    private bool shopButtonStatus;

    void Awake() {

        // The label shows the stored balance before any collection happens.
        RefreshSkullLabel();
        CoinCollect = GetComponent<AudioSource>();
    }

    void OnRestore() {
        RefreshSkullLabel();
    }

    void OnEnable() {
        MyPrefsBackup.OnRestoreCallback += OnRestore;
        StoreScript.CloseShopEvent += ShopClosed;
        StoreScript.PurchaseCompletedEvent += PurchaseSkulls;
    }

    void OnDisable() {
        MyPrefsBackup.OnRestoreCallback -= OnRestore;
        StoreScript.CloseShopEvent -= ShopClosed;
        StoreScript.PurchaseCompletedEvent -= PurchaseSkulls;
    }

    void PurchaseSkulls(int amount) {
        CollectSkulls(amount, true);
        MyPrefsBackup.Backup();
    }

    void ShopClosed() {

        // Undoes the white label colour that OpenShopButtonClicked set.
        skullLabel.color = Color.black;
        shopButton.SetActive(shopButtonStatus);
    }

    public void RefreshSkullLabel() {

        skullLabel.text = ExtendedPlayerPrefs.GetInt(SKULL_AMOUNT, 0).ToString();
    }


    /// <summary>
    /// Every call plays the collect sound. Without save the new total is set but not flushed here.
    /// </summary>
    public void CollectSkulls(int amount, bool save = false) {

        CoinCollect.Play();

        int skullsCount = ExtendedPlayerPrefs.GetInt(SKULL_AMOUNT, 0);
        skullsCount += amount;
        ExtendedPlayerPrefs.SetInt(SKULL_AMOUNT, skullsCount);

        if (save) {
            ExtendedPlayerPrefs.Flush();
        }

        RefreshSkullLabel();
    }

    public int GetSkullAmount() {

        return ExtendedPlayerPrefs.GetInt(SKULL_AMOUNT, 0);
    }

    public void OpenShopButtonClicked() {

        skullLabel.color = Color.white;

        shopCanvas.GetComponent<StoreScript>().OpenStore();

        shopButton.SetActive(false);
    }

    public void SetShopButton(bool active) {
        shopButtonStatus = active;
        shopButton.SetActive(active);
    }

    public bool MakePurchase(int amount, bool save = true) {

        int skullsCount = ExtendedPlayerPrefs.GetInt(SKULL_AMOUNT, 0);
        
        // Example: a balance of 10 and an amount of 7 leaves 3 and returns true. An amount of 12
        // changes nothing and returns false.
        if (skullsCount >= amount) {
            skullsCount -= amount;
            
            ExtendedPlayerPrefs.SetInt(SKULL_AMOUNT, skullsCount);
            if (save) {
                ExtendedPlayerPrefs.Flush();
            }
            
            RefreshSkullLabel();
            return true;
        }

        return false;
    }
}
