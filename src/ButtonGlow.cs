/*
 * Makes a sprite warm up like a light. It starts dim grey, waits a random 0.4 to 0.8 seconds,
 * flickers between grey and white for half a second, then shimmers near full white every frame.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class ButtonGlow : MonoBehaviour {
    private static Color OffColor = new Color (0.57f, 0.57f, 0.57f);
    private static Color OnColor = new Color (1.0f, 1.0f, 1.0f);
    private static float TurnonLength = 0.5f;

    private tk2dSprite _sprite;
    private float _turnonTime, _onTime;

	// Use this for initialization
	void Start () {
        _sprite = GetComponent<tk2dSprite>();
        _sprite.color = OffColor;
        
        _turnonTime = Time.time + UnityEngine.Random.Range(0.4f, 0.8f);
        _onTime = _turnonTime + TurnonLength;
    }

    void Update() {
        float t = Time.time;
        if (t >= _onTime) {
            // The integer Random.Range excludes its upper bound, so c runs from 240/255 to 255/255
            // (about 0.94 to 1.0), which gives a faint shimmer.
            float c = UnityEngine.Random.Range(240, 256) / 255.0f;
            _sprite.color = new Color(c, c, c);
        } else if (t >= _turnonTime) {
            // During the flicker window, each frame has a 20% chance of showing OffColor.
            _sprite.color = (UnityEngine.Random.Range(0.0f, 1.0f) < 0.2f) ? OffColor : OnColor;
        } 
    }
}
