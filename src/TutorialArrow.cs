/*
 * Places an arrow over a target transform at a given angle with a looping punch-scale pulse, and
 * hides it again after stopping that tween.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour
{
	public void show( Transform target, float angle )
	{
		gameObject.SetActive( true );
		Vector3 pos = target.position;
		// Only x and y follow the target, so the arrow keeps its own depth.
		pos.z = transform.position.z;
		transform.position = pos;
		transform.localRotation = Quaternion.Euler( 0, 0, angle );
		iTween.PunchScale( gameObject,
			iTween.Hash( "amount", new Vector3( 0.3f, 0.3f, 0 ),
				"time", 0.6f, "delay", 0.6f, "looptype", "loop" ) );
	}
	
	public void hide()
	{
		iTween.Stop( gameObject );
		gameObject.SetActive( false );
	}
}
