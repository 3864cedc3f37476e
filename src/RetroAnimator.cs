/*
 * Loops an idle scene: a glow pulses with a period of 1 / 0.3 s, and a sprite bobs with a period
 * of 1 / 0.17 s while its shadow shrinks as it rises. Each value is quantized to coarse steps.
 */
using UnityEngine;

public class RetroAnimator : MonoBehaviour 
{
    public tk2dSprite girlSprite;
    public tk2dSprite shadowSprite;
    public tk2dSprite glowSprite;
	
    private float _percentage;
    private float _girlPercentage;
    private Vector3 _girlCenter;
    
    void Start ()
    {
        _girlCenter = girlSprite.transform.localPosition;
    }
    
	void Update () 
    {
        _percentage += Time.deltaTime * 0.3f;
        if (_percentage >= 1f)
        {
            _percentage -= 1f;
        }

        float theta = Mathf.Sin(_percentage * Mathf.PI * 2);
        float glowAlpha = 0.5f * (1f + theta);
        // Quantizes alpha to sixteenths: 0.5 gives ceil(128) / 16 = 8, then 8 / 16 = 0.5.
        glowAlpha = (int) Mathf.Ceil(glowAlpha * 256) / 16 / 16f;
        glowSprite.color = new Color(1f, 1f, 1f, glowAlpha);

        _girlPercentage += Time.deltaTime * 0.17f;
        if (_girlPercentage >= 1f)
        {
            _girlPercentage -= 1f;
        }
        theta = Mathf.Sin(_girlPercentage * Mathf.PI * 2);
        float y = 0.2f * theta;
        // Snaps the offset to 1/32 steps; integer division truncates toward zero, so 0.2 becomes
        // ceil(51.2) = 52, 52 / 8 = 6, and 6 / 32 = 0.1875.
        y = ((int) Mathf.Ceil(y * 256) / 8) / 32.0f;
        Vector3 newPos = _girlCenter;
        newPos.y += y;
        girlSprite.transform.localPosition = newPos;

        float s = 1f + (-0.13f * theta);
        s = ((int) Mathf.Ceil(s * 256) / 8) / 32.0f; 
        shadowSprite.transform.localScale = new Vector3(s, s, 1);
    }
}
