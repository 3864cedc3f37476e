using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The doors between levels. The host places the two doors closed; they wait hidden until showUp
/// slides them in from the sides (onFinishedOpening). goAway fades the screen to black
/// (onScreenBlack), then the black fades while the doors slide away (onDoorsGone).
/// </summary>
public class LevelEndDoors : MonoBehaviour {
    public Transform leftDoor, rightDoor;
    public tk2dSprite blackout;            // full-screen black sprite
    public float doorTravel = 5f;          // local x distance each door slides from closed
    public float phaseTime = 1f;           // seconds per phase

    public Action onFinishedOpening;
    public Action onScreenBlack;
    public Action onDoorsGone;

    float _leftX, _rightX;                 // closed local x of each door

    void Awake() {
        _leftX = leftDoor.localPosition.x;
        _rightX = rightDoor.localPosition.x;
        showDoors(false);
        blackout.gameObject.SetActive(false);
    }

    public void showUp() {
        gameObject.SetActive(true);
        StartCoroutine(showUpCoro());
    }

    public void goAway() {
        StartCoroutine(goAwayCoro());
    }

    IEnumerator showUpCoro() {
        showDoors(true);
        yield return tween(t => setDoors(1 - t));
        if (onFinishedOpening != null) onFinishedOpening();
    }

    IEnumerator goAwayCoro() {
        blackout.gameObject.SetActive(true);
        yield return tween(t => setBlack(t));
        if (onScreenBlack != null) onScreenBlack();
        yield return tween(t => { setBlack(1 - t); setDoors(t); });
        blackout.gameObject.SetActive(false);
        showDoors(false);
        if (onDoorsGone != null) onDoorsGone();
    }

    /// <summary>
    /// Calls step with 0 to 1 over phaseTime, once a frame.
    /// </summary>
    IEnumerator tween(Action<float> step) {
        for (float t = 0; t < 1; t += Time.deltaTime / phaseTime) {
            step(t);
            yield return null;
        }
        step(1);
    }

    void showDoors(bool show) {
        leftDoor.gameObject.SetActive(show);
        rightDoor.gameObject.SetActive(show);
    }

    void setDoors(float open) {
        moveX(leftDoor, _leftX - open * doorTravel);
        moveX(rightDoor, _rightX + open * doorTravel);
    }

    static void moveX(Transform door, float x) {
        Vector3 p = door.localPosition;
        door.localPosition = new Vector3(x, p.y, p.z);
    }

    void setBlack(float alpha) {
        blackout.color = new Color(0, 0, 0, alpha);
    }
}
