/*
 * Relays an animation callback to the static disappear-finished event, so that listeners learn
 * when the buttons have finished hiding.
 */
using UnityEngine;

public class ButtonAnimationScript : MonoBehaviour {


    public static event System.Action ButtonsDisappearAnimationFinishedEvent;

    public void ButtonsDissapeared() {

        if (ButtonsDisappearAnimationFinishedEvent != null) {
            ButtonsDisappearAnimationFinishedEvent();
        }
    }
}
