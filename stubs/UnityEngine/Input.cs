// Stand-in for the Unity engine (UnityEngine): Input, Touch, TouchPhase, LocationService, LocationInfo, LocationServiceStatus, TouchScreenKeyboard (all answered by the host).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // The host's fingers now down (or just lifted); touches is a copy of them.
        public static List<Touch> hostTouches = new List<Touch>();
        internal static LocationService _location = new LocationService();

        public static Touch[] touches { get { return hostTouches.ToArray(); } }
        public static LocationService location { get { return _location; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
    }

    // The host sets isEnabledByUser, hostResult (what Start leads to; Initializing = no answer
    // ever) and hostData (the position reported when Running).
    public class LocationService
    {
        public bool isEnabledByUser;
        public LocationServiceStatus hostResult = LocationServiceStatus.Running;
        public LocationInfo hostData;

        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get; private set; }

        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            status = hostResult;
            if (status == LocationServiceStatus.Running) lastData = hostData;
        }

        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public enum TouchScreenKeyboardType { NumberPad }

    // Open makes the current keyboard; the host types into it (text, done) or cancels it.
    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard current;
        public string text;
        public bool done, wasCanceled, active;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
        {
            current = new TouchScreenKeyboard();
            current.text = text ?? "";
            current.active = true;
            return current;
        }
    }
}
