// Stand-in for the ads plug-in: full-screen ads close at once (the callback is called), banners are logged.
using System;
using UnityEngine;

public class AdManager : MonoBehaviour {
    public void showMainscreen(Action done) {
        Debug.Log("Ad: main screen ad");
        done();
    }

    public void showFullscreen(Action done) {
        Debug.Log("Ad: full-screen ad");
        done();
    }

    public void showBanner(int x, int y, int w, int h) {
        Debug.Log(string.Format("Ad: banner at ({0}, {1}) size {2}x{3}", x, y, w, h));
    }

    public void hideBanner() {
        Debug.Log("Ad: banner hidden");
    }
}
