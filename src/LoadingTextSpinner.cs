/*
 * Cycles the attached text through loading dots every 0.2 seconds while the object is enabled.
 * OnEnable starts the coroutine, and OnDisable clears _running so the loop exits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingTextSpinner : MonoBehaviour {
    private static string[] Strings = new string[] {
        "Loading.", "Loading..", "Loading...", "Loading..."
    };

    tk2dTextMesh text;
    bool _running;
    
	void OnEnable () {
        if (text == null) {
            text = gameObject.GetComponent<tk2dTextMesh>();
        }
        _running = true;
        StartCoroutine(coro());
    }

    void OnDisable() {
        _running = false;
    }

    IEnumerator coro() {
        int idx = 0;
        WaitForSeconds delay = new WaitForSeconds(0.2f);

        while (_running) {
            text.text = Strings[idx++];
            text.Commit();
            // The index wraps after the last entry. Because the fourth string repeats the third,
            // three dots hold for two ticks.
            if (idx == Strings.Length) idx = 0;
            yield return delay;
        }
    }
}
