using UnityEngine;

/// <summary>
/// A lobby popup: its object is active while it shows. The host builds popups inactive.
/// </summary>
public class BasePopup : MonoBehaviour {
    public LobbyManager lobbyManager;

    /// <summary>
    /// Nothing to set up here; subclasses extend it and call base.Awake().
    /// </summary>
    protected virtual void Awake() {
    }

    /// <summary>
    /// Activates the popup and registers it with the lobby, which hides any window under it.
    /// </summary>
    public void show() {
        gameObject.SetActive(true);
        lobbyManager.showPopup(this);
    }

    /// <summary>
    /// Called by LobbyManager.GoBack, which forgets the popup itself.
    /// </summary>
    public virtual void hide() {
        gameObject.SetActive(false);
    }
}
