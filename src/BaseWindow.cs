using UnityEngine;

/// <summary>
/// A lobby window, opened by its button's "enable" message and closed by LobbyManager.GoBack. A
/// popup over it hides it (hide) until the popup closes (show). The window's own object stays
/// active, so the message reaches it; its content is what shows and hides.
/// </summary>
public class BaseWindow : MonoBehaviour {
    public LobbyManager lobbyManager;
    public GameObject content;

    public virtual void enable() {
        lobbyManager.showWindow(this);
        show();
    }

    public virtual void disable() {
        hide();
    }

    public void show() {
        content.SetActive(true);
    }

    public void hide() {
        content.SetActive(false);
    }
}
