/*
 * Shows the Memory Match countdown overlay. showUp displays "Ready...", "Set..." and "MEMORIZE!"
 * one second apart, then counts memorizeTime down once per second with a beep, and then shows
 * "GO!". onBegan fires when memorizing starts and onFinished fires at "GO!". Each new text pops in
 * using the scale hash built in Start.
 */
using System.Collections;
using UnityEngine;

public class MemoryMatchText : MonoBehaviour {
    #region Components

    public tk2dTextMesh text;
    public tk2dTextMesh shadow;

    #endregion

    #region Callbacks

    public System.Action onBegan;
    public System.Action onFinished;

    #endregion

    #region Members

    private Hashtable _scaleAnim;

    #endregion

    #region Methods

    private void Start() {
        _scaleAnim = iTween.Hash(
            "scale", new Vector3(1.3f, 1.3f, 1), 
            "time", 0.3f, 
            "easetype", "easeOutExpo");
    }

    public void showUp(int memorizeTime) {
        text.gameObject.SetActive(true);
        StartCoroutine(showUpCoro(memorizeTime));
    }
    #endregion

    #region Coros

    private System.Collections.IEnumerator showUpCoro(int memorizeTime) {
        var delay = new WaitForSeconds(1f);

        setText("Ready...");

        yield return delay;

        setText("Set...");

        yield return delay;

        setText("MEMORIZE!");

        if (onBegan != null) onBegan();

        var sm = PersistentObjects.soundManager;
        // Being a do-while, this always waits at least one second. With memorizeTime 3 it shows 2
        // and 1 with beeps, then "GO!" three seconds after "MEMORIZE!".
        do {
            yield return delay;

            memorizeTime--;

            if (memorizeTime > 0) {
                setText(memorizeTime.ToString());
                sm.PlaySound(sm.timerBeepSound);
            }
        }
        while (memorizeTime > 0);

        setText("GO!");

        if (onFinished != null) onFinished();
        yield return delay;
        text.gameObject.SetActive(false);
    }
    
    #endregion

    #region Util

    private void setText(string str) {
        text.text = str;
        shadow.text = str;
        text.Commit();
        shadow.Commit();
        // Tweens down from 1.3x to the text's current scale.
        iTween.ScaleFrom(text.gameObject, _scaleAnim);
    }

    #endregion
}
