/*
 * Switches the lobby bar to counters while the store window is enabled, and back to buttons
 * afterwards.
 */
using UnityEngine;

public class StoreWindow : BaseWindow 
{
    public LobbyUIBar uiBar;

    public override void enable()
    {
        base.enable();

        uiBar.switchToCounters();
    }

    public override void disable()
    {
        base.disable();

        uiBar.switchToButtons();
    }
}
