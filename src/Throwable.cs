/*
 * An item thrown along an arc from start to dest in half a second. Each frame it sets its position
 * and passes a shrinking factor to GameManager.updateRepresentative. When it lands, it reports its
 * line, type and who threw it to throwableFinished. It holds still while the game is paused.
 */
using UnityEngine;

public class Throwable : MonoBehaviour 
{
    #region Constants

    private const float FlightTime = 0.5f;

    #endregion

    #region Components

    public tk2dSprite sprite;

    #endregion

    #region Members

    private GameManager _gameManager;
    private int _line;
    private Desirable.Type _type;

    private Vector3 _start;
    private Vector3 _dest;

    private float _percentage;

    private bool _thrownByPlayer;

	#endregion

	#region Method

	public void init(
        GameManager gameManager, 
        int line, 
        Desirable.Type type, 
        Vector3 start, 
        Vector3 dest, 
        bool thrownByPlayer
    ) 
    {
        _gameManager = gameManager;
        _line = line;
        _type = type;
        _start = start;
        _dest = dest;

        _percentage = 0f;

        _thrownByPlayer = thrownByPlayer;

        sprite.SetSprite(Desirable.TypeToSpriteName(type));

        transform.position = start;
    }

    private void Update() {
        if(_gameManager.paused) return;

        // Doubling deltaTime makes percentage reach 1 after 0.5 seconds.
        _percentage += Time.deltaTime * 2;

        if(_percentage < 1f) {
            var v = new Vector3();
            v.x = Mathf.Lerp(_start.x, _dest.x, _percentage);
            v.z = Mathf.Lerp(_start.z, _dest.z, _percentage);
            // The arc peaks 1 unit above start.y at the halfway point. The height follows start.y,
            // not dest.y.
            v.y = _start.y + Mathf.Sin(_percentage * Mathf.PI);
            transform.position = v;
            // The factor shrinks from 1 to 0.2 over the flight and is 0.6 at the halfway point.
            _gameManager.updateRepresentative(transform, sprite.transform, 0f, Mathf.Lerp(1f, .2f, _percentage));
        }
        else {
            // Reached once percentage is at least 1, meaning the flight is over.
            _gameManager.throwableFinished(this, _line, _type, _thrownByPlayer);
        }
    }
    #endregion
}
