/*
 * While this window is enabled, the ad manager's banner is shown in a rectangle marked by two
 * scene transforms.
 */
using UnityEngine;


public class SettingsWindow : BaseWindow
{
    public Camera cam2D;
    public Transform adBannerTL;
    public Transform adBannerBR;
    public GameObject adBG;

    private int _adX;
    private int _adY;
    private int _adW;
    private int _adH;

    void Start()
    {
        Vector3 tl = cam2D.WorldToScreenPoint(adBannerTL.position);
        Vector3 br = cam2D.WorldToScreenPoint(adBannerBR.position);

        // Screen y grows upward from the bottom; flipping it measures from the top, so width and
        // height are positive when TL sits above and left of BR.
        tl.y = Screen.height - tl.y;
        br.y = Screen.height - br.y;

        _adX = (int) tl.x;
        _adY = (int) tl.y;
        _adW = (int) (br.x - tl.x);
        _adH = (int) (br.y - tl.y);
    }

    public override void enable()
    {
        base.enable();

        adBG.SetActive(!PersistentObjects.gameState.haveNukeAds());

        PersistentObjects.adManager.showBanner(_adX, _adY, _adW, _adH);
    }

    public override void disable()
    {
        base.disable();

        PersistentObjects.adManager.hideBanner();
    }
}
