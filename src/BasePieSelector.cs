using System;
using UnityEngine;

/// <summary>
/// A touch wheel cut into numSlices equal slices around this object's position. A touch that
/// begins on the wheel is followed each frame with updateHover and ends with endHover when it
/// lifts (or is lost, the wheel is paused or switched off; then nothing is under the finger).
/// Geometry: theta is in degrees, 0 pointing right (+x) and growing counter-clockwise, in
/// [0, 360); r is the distance from the centre in world units. Slice 1 spans theta
/// [0, 360/numSlices), slice 2 the next span, and so on; r outside [innerRadius, outerRadius] is
/// no slice (0).
/// </summary>
public class BasePieSelector : MonoBehaviour {
    public Camera cam;                 // camera that sees the wheel; Camera.main when unset
    public int numSlices = 4;
    public float innerRadius = 0.2f;
    public float outerRadius = 1.0f;
    public bool paused;

    protected int _hoveringOver;       // 1-based slice under the finger, 0 for none
    int _fingerId = -1;                // the followed touch, -1 for none

    protected void Update() {
        if (paused) {
            cancel();
            return;
        }
        bool seen = false;
        foreach (Touch touch in Input.touches) {
            if (_fingerId == -1 ? touch.phase != TouchPhase.Began : touch.fingerId != _fingerId) continue;
            Camera c = cam != null ? cam : Camera.main;
            Vector3 p = c.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
            float dx = p.x - transform.position.x, dy = p.y - transform.position.y;
            float r = (float)Math.Sqrt(dx * dx + dy * dy);
            float theta = (float)(Math.Atan2(dy, dx) * 180 / Math.PI);
            if (theta < 0) theta += 360;
            if (_fingerId == -1) {
                if (r < innerRadius || r > outerRadius) continue;
                _fingerId = touch.fingerId;
            }
            seen = true;
            updateHover(theta, r);
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                _fingerId = -1;
                endHover();
            }
            break;
        }
        if (!seen) cancel();
    }

    protected void OnDisable() {
        cancel();
    }

    /// <summary>
    /// Drops a followed touch with nothing under it, so releasing does nothing.
    /// </summary>
    void cancel() {
        if (_fingerId == -1) return;
        _fingerId = -1;
        _hoveringOver = 0;
        endHover();
    }

    protected virtual void updateHover(float theta, float r) {
        if (r < innerRadius || r > outerRadius) {
            _hoveringOver = 0;
        } else {
            _hoveringOver = Math.Min((int)(theta * numSlices / 360f), numSlices - 1) + 1;
        }
    }

    protected virtual void endHover() {
        _hoveringOver = 0;
    }
}
