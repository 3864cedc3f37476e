/*
 * Store tab toggle: swaps its button sprite and shows or hides its content, with clicks routed
 * through StoreManager.switchTab.
 */
using UnityEngine;

public class StoreTab : MonoBehaviour 
{
    public tk2dSprite button;
    public GameObject content;
    public string enabledSprite;
    public string disabledSprite;
    public StoreManager storeManager;

    public void enable()
    {
        button.SetSprite(enabledSprite);
        content.SetActive(true);
    }

    public void disable()
    {
        button.SetSprite(disabledSprite);
        content.SetActive(false);
    }

    public void OnClick()
    {
        storeManager.switchTab(this);
    }
}
