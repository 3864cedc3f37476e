/*
 * A customer's thought bubble showing the desired item's icon on a background colored by line.
 * init hides the stroke and sets the color and icon. enableStroke starts a pulse only when the
 * stroke was hidden. Update darkens and lightens the stroke until the timer runs out and then
 * restores white. The timer does not advance while the game is paused.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ThoughtBubble : MonoBehaviour 
{
    #region Editor

    public GameManager gameManager;

    public tk2dSlicedSprite background;
    public tk2dSlicedSprite stroke;
    public tk2dSprite icon;

    #endregion

    #region Colors

    private static Color StrokeRegularColor = new Color(1,1,1,1);
    private static Color[] BGColors;
    static ThoughtBubble() {
        BGColors = new []{ 
            new Color(0.5058824f, 0.9411765f, 0.9490196f, 1), 
            new Color(0.9843137f, 0.9882353f, 0.3019608f, 1), 
            new Color(0.99215686f, 0.1882353f, 0.16862746f, 1), 
            new Color(0.69803923f, 0.98039216f, 0.49411765f, 1)
        };
    }
    #endregion

    #region Consts

    private const float StrokePulseTime = .3f;
    private const int NumStrokePulses = 2;
    /// <summary>
    /// Because |sin| repeats every pi, the stroke pulses NumStrokePulses times within
    /// StrokePulseTime.
    /// </summary>
    private const float StrokeMultiplierThing = Mathf.PI * NumStrokePulses / StrokePulseTime;
    private const float StrokePulseMagnitude = .8f;
    #endregion

    #region Variables

    private float _strokeTimer;
    #endregion

    #region Methods

    private void Update() {
        if (gameManager.paused) return;

        if (_strokeTimer > 0) {
            _strokeTimer -= Time.deltaTime;
            if (_strokeTimer <= 0) {
                // Sets exact white, because the last frame's step can overshoot past zero.
                stroke.color = StrokeRegularColor;
            }
            else {
                // The multiplier is about 20.94. At 0.075 seconds elapsed the sine is 1, so d =
                // 0.8 and the gray is 0.2, the darkest point. At 0 and 0.15 seconds the gray is 1.
                var d = StrokePulseMagnitude * Mathf.Abs(Mathf.Sin((StrokePulseTime - _strokeTimer) * StrokeMultiplierThing));
                var c = 1 - d;
                stroke.color = new Color(c, c, c, 1);
            }
        }
    }

    public void init(Desirable.Type desired, int line) {
        disableStroke();
        background.color = BGColors[line];
        switchIcon(desired);
    }

    public void switchIcon(Desirable.Type type) {
        icon.SetSprite(Desirable.TypeToSpriteName(type));
    }

    public void enableStroke() {
        // Calling this while the stroke is already shown does not restart the pulse.
        if (!stroke.gameObject.activeSelf) {
            _strokeTimer = StrokePulseTime;
        }
        stroke.gameObject.SetActive(true);
    }

    public void disableStroke() {
        stroke.gameObject.SetActive(false);
    }
    #endregion
}
