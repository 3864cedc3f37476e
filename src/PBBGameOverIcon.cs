/*
 * Loops a 0.3 punch-scale on its object, lasting 0.6 seconds after a 0.6-second delay.
 */
using UnityEngine;

public class PBBGameOverIcon : MonoBehaviour {
	void Start () {
	    var hash = iTween.Hash(
            "amount", new Vector3(.3f, .3f, 0f), 
            "time", .6f, 
            "delay", .6f, 
            "looptype", "loop");
	    iTween.PunchScale(gameObject, hash);
	}
}
