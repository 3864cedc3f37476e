/*
 * Shows a level's title and its game mode's name on two text labels, then hides them after a delay
 * and reports back. showUp activates the object, fills and reactivates both labels and starts a
 * coroutine that waits showTime seconds, hides only the labels and calls onFinished; the object
 * itself stays active.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Announces the level: "Level N" (or the retro room's name) and the mode's name for showTime
/// seconds, then onFinished.
/// </summary>
public class LevelText : MonoBehaviour {
    public tk2dTextMesh levelLabel, modeLabel;
    public float showTime = 2f;

    public System.Action onFinished;

    public void showUp(int level, int gameMode) {
        gameObject.SetActive(true);
        // Only -1 gets the retro room's name; any other value, even 0 or a negative one, prints as
        // "Level N".
        setText(levelLabel, level == -1 ? "Retro Frenzy" : "Level " + level);
        setText(modeLabel, modeName(gameMode));
        StartCoroutine(showUpCoro());
    }

    IEnumerator showUpCoro() {
        yield return new WaitForSeconds(showTime);
        levelLabel.gameObject.SetActive(false);
        modeLabel.gameObject.SetActive(false);
        if (onFinished != null) onFinished();
    }

    static string modeName(int gameMode) {
        switch (gameMode) {
        case GameMode.CookieBash: return "Cookie Bash";
        case GameMode.RushHour: return "Rush Hour";
        case GameMode.MemoryMatch: return "Memory Match";
        case GameMode.DoubleTrouble: return "Double Trouble";
        case GameMode.Endless: return "Endless";
        case GameMode.Tutorial: return "Tutorial";
        default: return "Standard";
        }
    }

    static void setText(tk2dTextMesh mesh, string s) {
        mesh.gameObject.SetActive(true);
        mesh.text = s;
        mesh.Commit();
    }
}
