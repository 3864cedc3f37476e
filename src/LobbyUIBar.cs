/*
 * Switches the lobby top bar between counters, which are refreshed when shown, and buttons.
 * enableFB swaps the Facebook button between its enabled and disabled objects, and LobbyManager
 * passes !didFBLogin, so the button shows disabled after login.
 */
using UnityEngine;

public class LobbyUIBar : MonoBehaviour {
    public CounterManager counterMgr;
    public GameObject counters, buttons;
    public GameObject facebookEnabled, facebookDisabled;

    public void switchToCounters() {
        buttons.SetActive(false);
        counters.SetActive(true);
        counterMgr.updateAllCounters();
    }

    public void switchToButtons() {
        counters.SetActive(false);
        buttons.SetActive(true);
    }

    public void enableFB(bool enable) {
        facebookEnabled.SetActive(enable);
        facebookDisabled.SetActive(!enable);
    }
}
