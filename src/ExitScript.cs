/*
 * Turns an Escape key press into a QuitButtonPressedEvent and a yes/no exit dialog. A result of
 * "0" quits the application, and any other result allows the dialog to be shown again.
 */
using UnityEngine;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRANative;
using QUADETRA.QUADETRACockpit;
using System;



public class ExitScript : MonoBehaviour {

    private bool showQuit = false;

    public static event Action QuitButtonPressedEvent;
    private bool isQuitPopupShowing;

    
    void Update() {

        // The dialog opens on the frame after the key press, because the flag is set below and
        // read here at the start of the next Update.
        if (showQuit) {
            showQuit = false;
            if (QuitButtonPressedEvent != null) {
                QuitButtonPressedEvent();
            }
            ShowQuitDialog();
        }

        // isQuitPopupShowing stops repeated presses from stacking dialogs until the dialog closes
        // with a non-quit result.
        if (Input.GetKeyDown(KeyCode.Escape) && !isQuitPopupShowing) {
            Debug.LogError("Quit");
            isQuitPopupShowing = true;
            showQuit = true;
        }
    }

    private void ShowQuitDialog() {
        Cockpit.WillLeaveForActions();
        SingletonGO<DialogManager>.Instance.Dialog("Exit", "Are you sure you want to exit?", "YES", "NO", onDialogClose);
    }

    private void onDialogClose(string result) {
        switch (result) {
            case "0":
                Application.Quit();
                break;
            default:
                isQuitPopupShowing = false;
                break;
        }
    }


    void OnApplicationPause(bool pause) {
    }

    void OnApplicationQuit() {

    }
}
