using UnityEngine;

/// <summary>
/// The coin and item counts in the lobby's top bar. They are refreshed when the bar switches to
/// counters and every frame while shown, so purchases show at once.
/// </summary>
public class CounterManager : MonoBehaviour {
    public tk2dTextMesh coinCounter;
    /// <summary>
    /// Indexed by Item.Type; null entries (e.g. NukeAds) are skipped.
    /// </summary>
    public tk2dTextMesh[] itemCounters;

    void Update() {
        updateAllCounters();
    }

    public void updateAllCounters() {
        GameState state = PersistentObjects.gameState;
        setText(coinCounter, state.numCoins());
        for (int i = 0; i < itemCounters.Length; i++) {
            if (itemCounters[i] != null) setText(itemCounters[i], state.numItems(i));
        }
    }

    static void setText(tk2dTextMesh mesh, int value) {
        string s = value.ToString();
        if (mesh.text == s) return;
        mesh.text = s;
        mesh.Commit();
    }
}
