/*
 * Shows one coupon's lock state, price and icon from GameState and sends clicks to StoreManager.
 * Unlocked coupons are redeemed and locked ones go to unlocking. setup must run before clicks,
 * because it caches the game state and sound manager.
 */
using UnityEngine;

public class CouponButton : MonoBehaviour {
    public tk2dSprite icon;
    public tk2dTextMesh priceLabel;
    public GameObject locked;
    public GameObject unlocked;
    public StoreManager storeManager;

    GameState gameState;
    SoundManager soundManager;
    int _idx;
    
    public void setup(int idx) {
        gameState = PersistentObjects.gameState;
        soundManager = PersistentObjects.soundManager;

        _idx = idx;
        // The two groups take opposite values, so exactly one of locked and unlocked is visible.
        locked.SetActive(!gameState.couponUnlocked(idx));
        unlocked.SetActive(gameState.couponUnlocked(idx));
        priceLabel.text = gameState.couponPrice(idx).ToString();
        priceLabel.Commit();
        icon.SetSprite(gameState.couponSpriteName(idx));
    }

    public void OnClicked() {
        soundManager.PlaySound(soundManager.buttonSound);
        if (gameState.couponUnlocked(_idx)) {
            storeManager.redeemCoupon(_idx);
        } else {
            storeManager.unlockCoupon(_idx);
        }
    }
}
