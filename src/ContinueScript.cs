using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers one paid continue after a death at a high enough score.
/// </summary>
public class ContinueScript : MonoBehaviour {

    public static event Action ContinueGameEvent;
    public static event Action ContinueRefusedEvent;
    public static event Action NoSkullsForContinueEvent;

    public GameObject continuePanel;
    public Text scoreLabel;
    public Text priceLabel;
    public int continuePrice = 20;

    public void ActivateContinue(int score) {
        scoreLabel.text = score.ToString();
        priceLabel.text = continuePrice.ToString();
        continuePanel.SetActive(true);
    }

    /// <summary>
    /// Pays and closes the panel; when the skulls are short the panel stays and the shop is asked for.
    /// </summary>
    public void ContinueClicked() {
        if (GameObject.FindGameObjectWithTag("SkullCounter").GetComponent<SkullCounterScript>().MakePurchase(continuePrice)) {
            continuePanel.SetActive(false);
            if (ContinueGameEvent != null) {
                ContinueGameEvent();
            }
        }
        else if (NoSkullsForContinueEvent != null) {
            NoSkullsForContinueEvent();
        }
    }

    public void RefuseClicked() {
        continuePanel.SetActive(false);
        if (ContinueRefusedEvent != null) {
            ContinueRefusedEvent();
        }
    }
}
