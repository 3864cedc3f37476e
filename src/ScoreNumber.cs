/*
 * A floating score number. init writes the amount to the text and its shadow and resets the
 * position. Update raises the text 2 units over 0.6 seconds and then asks GameManager to despawn
 * it, and it freezes while the game is paused.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ScoreNumber : MonoBehaviour 
{
    #region Constants

    private const float Lifetime = 0.6f;

    #endregion

    #region Components
    public tk2dTextMesh text;
    public tk2dTextMesh shadow;
    #endregion

    #region Members

    private GameManager _gameManager;

    private float _percentage;

    #endregion

    #region Methods

    public void init(GameManager gameManager, int amount) {
        _gameManager = gameManager;

        _percentage = 0f;
        text.text = amount.ToString();
        text.Commit();
        shadow.text = amount.ToString();
        shadow.Commit();
        // Resets the offset so that each init starts the rise from zero.
        text.transform.localPosition = new Vector3(0f,0f,0f);
    }

    private void Update() {
        if (_gameManager.paused) return;

        _percentage += Time.deltaTime / Lifetime;

        if (_percentage < 1f) {
            // At 0.3 seconds, percentage is 0.5, so the text sits at y = 1.
            text.transform.localPosition = new Vector3(0, Mathf.Lerp(0, 2, _percentage), 0f);
        }
        else {
            _gameManager.despawnScore(this);
        }
    }
    #endregion
}
