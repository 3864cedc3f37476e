/*
 * Runs the lobby: music, tutorial, level select toggle, retro and Facebook buttons, and one window
 * plus one popup behind a modal blocker. GoBack is the single back action and checks in order:
 * advance the tutorial, leave level select, close the popup, close the window, or else load
 * MainScreen. Closing a popup either shows a pending IAP failure popup or restores the window. A
 * coroutine pulses highlight strokes on the buttons in turn.
 */
using UnityEngine;
using System;
using System.Collections;

public class LobbyManager : MonoBehaviour {
    public Modalizer modalizer;
    public GameObject mainScreenUI, topUIBar, levelSelectUI;
    public ConfirmPopup confirmPopup;
    public LevelManager levelManager;
    public GameObject debugButtons;
    public BasePopup iapFailedPopup, fbErrorPopup;
    public LobbyUIBar lobbyUIBar;
    public GameObject leaderboardsButton;
    public tk2dSprite[] strokes;
    public GameObject tut1, tut2;

    GameState gameState;
    SoundManager soundManager;
    BaseWindow _currentWindow;
    BasePopup _currentPopup;
    bool _showingLevelSelect, _showingTutorial;

    /// <summary>
    /// NonSerialized keeps the flag out of the scene data, so it starts false each run. Popups set
    /// it before calling GoBack.
    /// </summary>
    [NonSerialized]
    public bool iapFailed;

    void Awake() {
        soundManager = PersistentObjects.soundManager;
        gameState = PersistentObjects.gameState;
    }

    void Start () {
        soundManager.PlayMusic(soundManager.mainScreenMusic);
        // Returning from a game opens level select straight away.
        if (gameState.cameFromGame) {
            showLevelSelect(true);
        }
        foreach (tk2dSprite stroke in strokes) {
            // The strokes start fully transparent, and the coroutine fades each one in and out.
            stroke.color = new Color(1, 1, 1, 0);
        }
        StartCoroutine(buttonStrokeCoro());

        if (gameState.shouldShowLobbyTut()) {
            startTutorial();
        }

        // The debug buttons appear only in development builds.
        debugButtons.SetActive(Debug.isDebugBuild);

        leaderboardsButton.SetActive(false);
 
        lobbyUIBar.enableFB(!gameState.didFBLogin());
    }

    public void ResetEverything() {
        gameState.resetData();
        levelManager.reinitButtons();
    }

    public void UnlockAllLevels() {
        gameState.beatLevel(GameState.NumLevels);
        levelManager.reinitButtons();
    }

    void startTutorial() {
        modalizer.enable();
        tut1.SetActive(true);
        _showingTutorial = true;
    }

    /// <summary>
    /// Each GoBack during the tutorial advances one step. tut1 moves to tut2, and the last step
    /// hides the blocker, records the tutorial as seen and gives 50 coins.
    /// </summary>
    void tutorialNext() {
        if (tut1.activeSelf) {
            tut1.SetActive(false);
            tut2.SetActive(true);
        } else if (tut2.activeSelf) {
            _showingTutorial = false;
            tut2.SetActive(false);
            modalizer.disable();
            gameState.sawLobbyTut();
            gameState.giveCoins(50);
        }
    }

    public void LeaderboardsButton() {
    }

    public void RetroButton() {
        soundManager.PlaySound(soundManager.buttonSound);
        if (gameState.isRetroUnlocked()) {
            levelManager.playLevel(-1);
        } else {
            confirmPopup.showRetro();
        }
    }

    public void PlayButton() {
        soundManager.PlaySound(soundManager.buttonSound);
        showLevelSelect(true);
    }

    public void SocialButton() {
        soundManager.PlaySound(soundManager.buttonSound);
        
        // The 5 coins are granted only on the first successful login, guarded by didFBLogin. A
        // failed login shows the error popup.
        FacebookManager.Login((bool success) => {
            if (success) {
                if (!gameState.didFBLogin()) {
                    gameState.loginFB();
                    gameState.giveCoins(5);
                    soundManager.PlaySound(soundManager.pickupCoinSound);
                    lobbyUIBar.enableFB(false);
                }
            } else {
                fbErrorPopup.show();
            }
        });
    }    

    public void showLevelSelect(bool show) {
        mainScreenUI.SetActive(!show);
        topUIBar.SetActive(!show);
        levelSelectUI.SetActive(show);
        _showingLevelSelect = show;
    }

    /// <summary>
    /// A window can open only when nothing else is showing. The blocker goes on here and comes off
    /// when GoBack closes the window.
    /// </summary>
    public void showWindow(BaseWindow window) {
        if (_currentWindow != null || _currentPopup != null) {
            throw new UnityException("Already showing a window or popup");
        }
        modalizer.enable();
        _currentWindow = window;
    }

    /// <summary>
    /// A popup may cover a window. The window is hidden here and shown again by GoBack when the
    /// popup closes.
    /// </summary>
    public void showPopup(BasePopup popup) {
        if (_currentPopup != null) throw new UnityException("Already showing a popup");
        if (_currentWindow != null) _currentWindow.hide();
        _currentPopup = popup;
    }

    public void GoBack() {
        if (_showingTutorial) {
            tutorialNext();
        } else if (_showingLevelSelect) {
            showLevelSelect(false);
        } else if (_currentPopup != null) {
            _currentPopup.hide();
            _currentPopup = null;
            if (iapFailed) {
                iapFailed = false;
                iapFailedPopup.show();
                // The failure popup takes the popup slot, so the next GoBack closes it and then
                // restores any window.
                _currentPopup = iapFailedPopup;
            } else if (_currentWindow != null) {
                _currentWindow.show();
            }
        } else if (_currentWindow != null) {
            _currentWindow.disable();
            _currentWindow = null;
            modalizer.disable();
        } else {
            NotificationCenter.Post(NotificationType.LoadLevel, "MainScreen");
        }
    }

    IEnumerator buttonStrokeCoro() {
        WaitForSeconds delay = new WaitForSeconds(0.8f);
        int strokeIdx = 0;
        while (true) {
            yield return delay;
            float percentage = 0;
            while (percentage < 1f) {
                // |sin(2πp)| for p from 0 to 1 rises to 1 and falls back twice. p advances by
                // deltaTime / 0.5, so each stroke flashes twice within about 0.5 seconds.
                float alpha = Mathf.Abs(Mathf.Sin(percentage * 2 * Mathf.PI));
                strokes[strokeIdx].color = new Color(1, 1, 1, alpha);
                yield return null;
                percentage += Time.deltaTime / 0.5f;
            }
            strokeIdx = (strokeIdx + 1) % strokes.Length;
            // With three strokes, (2 + 1) % 3 wraps back to 0, so stroke 1 never pulses.
            if (strokeIdx == 1) strokeIdx = 2; // Purchase stroke goes 0 2 0
        }
    }
}
