/*
 * Picks the skull reward shown on a rewarded-video button from the saved "SpikesUnlocked" count,
 * and pays that reward out when a rewarded video reports success. Each enable subscribes to the
 * video-finished event and recomputes the value, which stays in currentValue until the next
 * enable.
 */
using UnityEngine;
using UnityEngine.UI;
using QUADETRA.QUADETRAExtendedPlayerPrefs;

public class BatRVScript : MonoBehaviour {

    /// <summary>
    /// Scanned from the last entry to the first, and the first entry whose fromSkin is below the
    /// count wins, so with ascending fromSkin the highest tier reached is used.
    /// </summary>
    public RewardedVideoButtonValue[] values;

    public Sprite originalRVSprite;

    public Sprite secondRVSprite;

    public Color originalRVTextColor;

    public Color secondRVTextColor;

    private int currentValue;

    public int defaultValue = 10;


    void OnEnable() {
        RewardedVideoScript.RewardedVideoFinishedEvent += RewardedVideoFinished;
        SetValue();
    }

    void RewardedVideoFinished(bool success) {
        if (success) {
            GameObject.FindGameObjectWithTag("SkullCounter").GetComponent<SkullCounterScript>().CollectSkulls(currentValue);
        }
    }

    void OnDisable() {
        RewardedVideoScript.RewardedVideoFinishedEvent -= RewardedVideoFinished;
    }

    void SetValue() {

        if (values.Length > 0) {
           for (int i = values.Length - 1; i >= 0; i--) {
               // Example: with a count of 3 and tiers with fromSkin 0, 2 and 5, index 1 matches (3
               // > 2), and its odd index selects the second sprite and text colour.
               if(ExtendedPlayerPrefs.GetInt("SpikesUnlocked",1) > values[i].fromSkin) {
                   GetComponent<Image>().sprite = (i % 2 == 0 ? originalRVSprite : secondRVSprite);
                   currentValue = values[i].value;
                   GetComponentInChildren<Text>().text = currentValue.ToString();
                   GetComponentInChildren<Text>().color = (i % 2 == 0 ? originalRVTextColor : secondRVTextColor);

                   return;
               }
           }     
        }

        // Reached when no tier matches or the array is empty: the reward falls back to
        // defaultValue and the label is left blank.
        GetComponent<Image>().sprite = originalRVSprite;
        currentValue = defaultValue;
        GetComponentInChildren<Text>().text = string.Empty;
    }

    [System.Serializable]
    public struct RewardedVideoButtonValue {
        public int fromSkin;
        public int value;
    }

}
