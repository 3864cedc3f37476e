/*
 * Labels a location row with an index prefix and reports its background height for layout.
 */
using UnityEngine;

public class LocationButton : MonoBehaviour {
    public tk2dTextMesh text;
    public Renderer bg;

    StoreLocation _location;

    public void update(int idx, StoreLocation location) {
        _location = location;
        string idxPrefix = string.Empty;
        if (idx < 26) {
            // Indices 0 to 25 get letters A to Z, 26 to 35 get digits, and 36 and above get no
            // prefix. For example, 27 gives "1: ", since char plus string concatenates.
            idxPrefix = "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[idx] + ": ";
        } else if (idx < 36) {
            idxPrefix = "0123456789"[idx - 26] + ": ";
        }
        text.text = idxPrefix + _location.ToString();
        text.Commit();
    }

    public float height() {
        return bg.bounds.size.y;
    }
}
