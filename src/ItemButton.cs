/*
 * Fills one store item row from Item.Descs. Items with a nonzero iapPrice show the dollar button,
 * with lock state handled by updateLockAndPrice. Other items show a coin price and never a lock.
 * Every click goes to StoreManager.buyItem.
 */
using System;
using UnityEngine;

public class ItemButton : MonoBehaviour {
    public tk2dSprite icon;
    public GameObject lockIcon;
    public tk2dTextMesh nameLabel, descLabel;
    public tk2dSprite coinPriceButton, iapPriceButton;
    public tk2dTextMesh coinPriceLabel, iapPriceLabel;
    public StoreManager storeManager;

    SoundManager soundManager;
    int _itemIdx;

    public void setup(int itemIdx) {
        soundManager = PersistentObjects.soundManager;

        _itemIdx = itemIdx;
        Item desc = Item.Descs[itemIdx];
        icon.SetSprite(desc.spriteName);
        nameLabel.text = desc.name;
        descLabel.text = desc.description;
        nameLabel.Commit();
        descLabel.Commit();
        if (desc.iapPrice != 0) {
            iapPriceButton.gameObject.SetActive(true);
            coinPriceButton.gameObject.SetActive(false);
            updateLockAndPrice();
        } else {
            iapPriceButton.gameObject.SetActive(false);
            coinPriceButton.gameObject.SetActive(true);
            coinPriceLabel.text = desc.price.ToString();
            coinPriceLabel.Commit();
            lockIcon.SetActive(false);
        }
    }

    public void OnClicked() {
        soundManager.PlaySound(soundManager.buttonSound);
        storeManager.buyItem(_itemIdx);
    }

    /// <summary>
    /// Runs each time the row becomes active, so ownership gained while the row was hidden shows
    /// when it reappears.
    /// </summary>
    void OnEnable() {
        updateLockAndPrice();
    }

    void updateLockAndPrice() {
        // Only PBBlaster and NukeAds get the lock or "OWNED" state. A count of zero shows the lock
        // with the iapPrice after a dollar sign. This method leaves the label of any other item
        // untouched.
        if (_itemIdx == (int)Item.Type.PBBlaster ||
            _itemIdx == (int)Item.Type.NukeAds) {
            if (PersistentObjects.gameState.numItems(_itemIdx) == 0) {
                lockIcon.SetActive(true);
                iapPriceLabel.text = string.Format("${0}", Item.Descs[_itemIdx].iapPrice);
            } else {
                lockIcon.SetActive(false);
                iapPriceLabel.text = "OWNED";
            }
            iapPriceLabel.Commit();
        }
    }
}
