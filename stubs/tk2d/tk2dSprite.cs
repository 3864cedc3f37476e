// Stand-in for 2D Toolkit's sprite (tk2dSprite): art is not drawn, a sprite is the name of its image and its colour.
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
    public string spriteName;
    public Color color = new Color(1, 1, 1, 1);

    public void SetSprite(string name) { spriteName = name; }

    // Rebuilds the mesh in the real renderer; nothing is drawn here.
    public void ForceBuild() { }
}
