// Stand-in for 2D Toolkit's button (tk2dButton): the host taps it, sending messageName to targetObject while CanFire.
using UnityEngine;

public class tk2dButton : MonoBehaviour {
    public GameObject targetObject;
    public string messageName;

    // Read by the host: taps are refused while CanFireButton(false) is in force.
    public static bool CanFire = true;

    public static void CanFireButton(bool canFire) { CanFire = canFire; }
}
