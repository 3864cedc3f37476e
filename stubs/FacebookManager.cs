// Stand-in for the Facebook sign-in and posting plug-in: answers at once, with success unless failing is set.
using System;
using UnityEngine;

public static class FacebookManager {
    // Set by a test or the host: every call answers failure, as with an unreachable network.
    public static bool failing;

    public static void Login(Action<bool> done) {
        Debug.Log("Facebook: login " + (failing ? "failed" : "ok"));
        done(!failing);
    }

    public static void postMessage(string message, Action<bool> done) {
        Debug.Log("Facebook: post \"" + message + "\" " + (failing ? "failed" : "ok"));
        done(!failing);
    }
}
