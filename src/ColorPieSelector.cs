using UnityEngine;

/// <summary>
/// The colour wheel: slice n (1..4) stands for line n-1 of the CustomerManager. Releasing on a
/// slice makes its line current.
/// </summary>
public class ColorPieSelector : BasePieSelector {
    public CustomerManager customerManager;
    /// <summary>
    /// One per slice; only the selected slice's sprite is active.
    /// </summary>
    public GameObject[] selectedSprites;

    void Start() {
        switchSlice(customerManager.currentLine + 1);
    }

    public void switchSlice(int slice) {
        customerManager.currentLine = slice - 1;
        for (int i = 0; i < selectedSprites.Length; i++) {
            selectedSprites[i].SetActive(i == slice - 1);
        }
    }

    protected override void endHover() {
        if (_hoveringOver != 0) switchSlice(_hoveringOver);
        base.endHover();
    }
}
