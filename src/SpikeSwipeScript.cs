using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skin of the carousel: its lock state, its label, the random slot's changing heads, and
/// what a click on it does.
/// </summary>
public class SpikeSwipeScript : MonoBehaviour {

    public int skinIndex;
    public string skinName;
    public int bonusValue;
    public bool isLocked;
    public bool showGo;
    public SpikeSelectionScript.SpikeType type;

    public float randomSkinSeconds = 0.5f;

    private string price;
    private bool bought;

    private List<SpikeSelectionScript.SpikeSkins> randomSkins;
    private int randomSkinShown;

    private SpikeSelectionScript spikeSelection;

    void Start() {
        spikeSelection = transform.parent.GetComponent<SpikeSelectionScript>();
        SetSprite();
    }

    /// <summary>
    /// The centred skin is the one Play and the sign act on; a centred locked special that is
    /// still for sale unfolds the special sign as it nears the centre.
    /// </summary>
    void Update() {
        float half = spikeSelection.distanceBetweenSkins / 2;
        float xPos = Mathf.Abs(transform.position.x);
        if (xPos >= half) {
            return;
        }

        spikeSelection.SetCurrentSelectedSkin(skinIndex);

        float angle = 90;
        if (isLocked && !bought && IsSpecial()) {
            angle = 90 * (xPos / half);
        }
        GameObject.FindGameObjectWithTag("SpecialSkinSign").transform.rotation = Quaternion.Euler(new Vector3(angle, 0, 0));
    }

    bool IsSpecial() {
        return type != SpikeSelectionScript.SpikeType.Regular && type != SpikeSelectionScript.SpikeType.ComingSoon;
    }

    public void SetSprite() {
        transform.FindChild("LockedIcon").gameObject.SetActive(isLocked);
        transform.FindChild("SpikeHeadSprite").gameObject.SetActive(!isLocked);
        ShowLabel();
    }

    public void SetSpikeTypeAndPrice(SpikeSelectionScript.SpecialSpike spike) {
        SetSpikeTypeAndPrice(spike.type, spike.price);
    }

    public void SetSpikeTypeAndPrice(SpikeSelectionScript.SpikeType type, string price) {
        this.type = type;
        this.price = price;
        ShowLabel();
    }

    /// <summary>
    /// The price shows while a priced skin is locked, its name otherwise.
    /// </summary>
    void ShowLabel() {
        GetComponentInChildren<Text>().text = isLocked && price != null ? price : skinName;
    }

    public void ResetName() {
        GetComponentInChildren<Text>().text = skinName;
    }

    /// <summary>
    /// True while a store request for this skin is in flight, so a second tap does not buy twice.
    /// </summary>
    public void SetBought(bool bought) {
        this.bought = bought;
    }

    public void RandomizeSelection(List<SpikeSelectionScript.SpikeSkins> skins) {
        UpdateSkinsForRandomizer(skins);
        Invoke("ShowNextRandomSkin", randomSkinSeconds);
    }

    public void UpdateSkinsForRandomizer(List<SpikeSelectionScript.SpikeSkins> skins) {
        randomSkins = skins;
    }

    void ShowNextRandomSkin() {
        if (randomSkins.Count > 0) {
            randomSkinShown = (randomSkinShown + 1) % randomSkins.Count;
            transform.FindChild("SpikeHeadSprite").GetComponent<SpriteRenderer>().sprite = randomSkins[randomSkinShown].spikeHeadSprite;
        }
        Invoke("ShowNextRandomSkin", randomSkinSeconds);
    }

    public void SpikeClicked() {
        if (type == SpikeSelectionScript.SpikeType.ComingSoon) {
            return;
        }

        if (randomSkins != null) {
            spikeSelection.StartGameWithRandomSpike();
        }
        else if (!isLocked) {
            spikeSelection.StartGame(skinIndex);
        }
        else if (!bought) {
            if (type != SpikeSelectionScript.SpikeType.Regular) {
                SetBought(true);
            }
            if (spikeSelection.NewSpikeUnlocked(type) && type == SpikeSelectionScript.SpikeType.Regular) {
                spikeSelection.SpikeUnlockNow();
            }
        }
    }
}
