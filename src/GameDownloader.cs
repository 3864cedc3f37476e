/*
 * Loads the scene named SplashScreen as soon as this object starts.
 */
using UnityEngine;

public class GameDownloader : MonoBehaviour
{
	void Start()
	{
		Application.LoadLevel( "SplashScreen" );
	}
}
