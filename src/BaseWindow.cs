using UnityEngine;

/// <summary>
/// A lobby window, opened by its button's "enable" message and closed by LobbyManager.GoBack. A
/// popup over it hides it (hide) until the popup closes (show).
/// </summary>
public class BaseWindow : MonoBehaviour {
    public LobbyManager lobbyManager;

    public virtual void enable() {
        lobbyManager.showWindow(this);
        show();
    }

    public virtual void disable() {
        hide();
    }

    public void show() {
        gameObject.SetActive(true);
    }

    public void hide() {
        gameObject.SetActive(false);
    }
}
