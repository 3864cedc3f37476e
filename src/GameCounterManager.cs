using UnityEngine;

/// <summary>
/// The counters shown during play, read from the GameManager: lives, customers left (or you
/// against the rival with the match time, or the retro score), cookies and the slowpoke
/// indicator.
/// </summary>
public class GameCounterManager : MonoBehaviour {
    public GameObject[] lifeIcons;         // one per life; lost lives are hidden
    public tk2dTextMesh servedText;        // customers left / your served count / retro score
    public tk2dTextMesh rivalText;         // Double Trouble only
    public tk2dTextMesh timeText;          // Double Trouble only
    public tk2dTextMesh cookieText;        // Cookie Bash only
    public GameObject slowpokeIndicator;

    GameManager _gm;
    bool _livesEnabled;
    int _lastSecond = -1;

    public void init(GameManager gm) {
        _gm = gm;
        rivalText.gameObject.SetActive(false);
        timeText.gameObject.SetActive(false);
        cookieText.gameObject.SetActive(false);
        slowpokeIndicator.SetActive(false);
    }

    public void enableLives(bool enable) {
        _livesEnabled = enable;
        updateLives(0);
    }

    public void updateLives(int numAngry) {
        for (int i = 0; i < lifeIcons.Length; i++) {
            lifeIcons[i].SetActive(_livesEnabled && i < lifeIcons.Length - numAngry);
        }
    }

    public void enableServedCounters(bool enable) {
        bool rival = enable && _gm.gameMode == GameMode.DoubleTrouble;
        servedText.gameObject.SetActive(enable);
        rivalText.gameObject.SetActive(rival);
        timeText.gameObject.SetActive(rival);
        if (enable) updateServedCounters();
    }

    public void updateServedCounters() {
        if (_gm.gameMode == GameMode.DoubleTrouble) {
            setText(servedText, "You: " + _gm.customersServed);
            setText(rivalText, "Rival: " + _gm.bossCustomersServed);
        } else if (_gm.gameMode == GameMode.Endless) {
            setText(servedText, "Score: " + _gm.retroScore);
        } else {
            setText(servedText, "Left: " + _gm.customersThisLevel);
        }
    }

    public void enableCookieBash(bool enable) {
        cookieText.gameObject.SetActive(enable);
        if (enable) updateCookieCounter();
    }

    public void updateCookieCounter() {
        setText(cookieText, _gm.cookiesCollected + "/" + _gm.cookieTarget);
    }

    /// <summary>
    /// Redraws only when the whole second shown (rounded up) changes.
    /// </summary>
    public void updateTimeCounter(float timeLeft) {
        if ((int)Mathf.Ceil(timeLeft) != _lastSecond) forceUpdateTimeCounter(timeLeft);
    }

    public void forceUpdateTimeCounter(float timeLeft) {
        _lastSecond = (int)Mathf.Ceil(timeLeft);
        setText(timeText, string.Format("{0}:{1:00}", _lastSecond / 60, _lastSecond % 60));
    }

    public void turnItemOn(Item.Type type) {
        if (type == Item.Type.Slowpoke) slowpokeIndicator.SetActive(true);
    }

    public void turnItemOff(Item.Type type) {
        if (type == Item.Type.Slowpoke) slowpokeIndicator.SetActive(false);
    }

    static void setText(tk2dTextMesh mesh, string s) {
        mesh.text = s;
        mesh.Commit();
    }
}
