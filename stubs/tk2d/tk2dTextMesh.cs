// Stand-in for 2D Toolkit's text (tk2dTextMesh): the text is kept as a string; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
    public string text = "";

    // Rebuilds the text mesh in the real renderer; nothing is drawn here.
    public void Commit() { }
}
