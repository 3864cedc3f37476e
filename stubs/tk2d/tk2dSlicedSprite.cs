// Stand-in for 2D Toolkit's nine-sliced sprite (tk2dSlicedSprite): only its colour is kept.
using UnityEngine;

public class tk2dSlicedSprite : MonoBehaviour {
    public Color color = new Color(1, 1, 1, 1);
}
