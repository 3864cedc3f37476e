/*
 * One confirmation popup serves every lobby purchase kind. Each show method stores the indices and
 * price it needs, fills its content group, and calls commonShow, which records the kind in _which,
 * shows only that group and opens the popup. OnConfirm acts on _which. Coin purchases and coupon
 * actions finish at once and call lobbyManager.GoBack. ATM, IAP item and retro purchases go
 * through IAPManager and call GoBack from the callback once the result arrives.
 */
using UnityEngine;

public class ConfirmPopup : BasePopup {
    /// <summary>
    /// Selects both the visible content group and the branch OnConfirm takes.
    /// </summary>
    enum Which { Item, Clerk, ATM, IAPItem, Coupon, Redeem, Retro };

    public StoreManager storeManager;
    public tk2dTextMesh confirmLabel;

    public GameObject itemContent;
    public tk2dSprite itemIcon;
    public tk2dTextMesh itemName, itemPrice;

    public GameObject atmContent;
    public tk2dSprite atmIcon;
    public tk2dTextMesh atmAmountLabel, atmPriceLabel;

    public GameObject iapItemContent;
    public tk2dSprite iapItemIcon;
    public tk2dTextMesh iapItemNameLabel, iapItemPriceLabel;

    public GameObject clerkContent;
    public tk2dTextMesh clerkPriceLabel;
    public tk2dSprite clerkIcon;

    public GameObject couponContent;
    public tk2dTextMesh couponPriceLabel;
    public GameObject redeemContent;

    public GameObject retroContent;
    public tk2dTextMesh retroPriceLabel;

    GameState gameState;
    SoundManager soundManager;
    IAPManager iapManager;

    Which _which;
    /// <summary>
    /// These hold values from the last show call. Only the ones that belong to the current _which
    /// are read.
    /// </summary>
    int _itemIdx, _amount, _iapItem, _clerkIdx, _couponIdx;
    decimal _price;
    bool _clicked;

    protected override void Awake() {
        base.Awake();
        gameState = PersistentObjects.gameState;
        soundManager = PersistentObjects.soundManager;
        iapManager = PersistentObjects.iapManager;
    }

    public void showItem(int idx) {
        Item desc = Item.Descs[idx];
        _itemIdx = idx;
        itemIcon.SetSprite(desc.spriteName);
        itemName.text = desc.name;
        itemPrice.text = desc.price.ToString();
        itemName.Commit();
        itemPrice.Commit();
        commonShow(Which.Item);
    }

    public void showATM(int idx) {
        CoinIAP desc = CoinIAP.Descs[idx];
        _amount = desc.amount;
        _price = desc.price;
        // Here _iapItem holds a CoinIAP index, while showIAPItem stores an Item index in the same
        // field. OnConfirm reads it according to _which.
        _iapItem = idx;
        atmIcon.SetSprite(desc.spriteName);
        atmAmountLabel.text = string.Format("{0} coins", _amount);
        atmPriceLabel.text = string.Format("${0}", _price);
        atmAmountLabel.Commit();
        atmPriceLabel.Commit();
        commonShow(Which.ATM);
    }

    public void showIAPItem(int idx) {
        Item desc = Item.Descs[idx];
        _iapItem = idx;
        // The real-money price comes from iapPrice, not the coin price that showItem displays.
        _price = desc.iapPrice;
        iapItemIcon.SetSprite(desc.spriteName);
        iapItemNameLabel.text = desc.name;
        iapItemPriceLabel.text = string.Format("${0}", _price);
        iapItemNameLabel.Commit();
        iapItemPriceLabel.Commit();
        commonShow(Which.IAPItem);
    }

    public void showClerk(int idx) {
        _clerkIdx = idx;
        clerkIcon.SetSprite(Clerk.Descs[idx].spriteName);
        clerkPriceLabel.text = Clerk.Descs[idx].price.ToString();
        clerkPriceLabel.Commit();
        commonShow(Which.Clerk);
    }

    /// <summary>
    /// The displayed price comes from the caller; only the index is kept for OnConfirm.
    /// </summary>
    public void showCoupon(int idx, int price) {
        _couponIdx = idx;
        couponPriceLabel.text = price.ToString();
        couponPriceLabel.Commit();
        commonShow(Which.Coupon);
    }

    public void showRedeem(int idx) {
        _couponIdx = idx;
        commonShow(Which.Redeem);
    }

    public void showRetro() {
        // The retro price is fixed at 0.99m, which shows as "$0.99".
        retroPriceLabel.text = string.Format("${0}", 0.99m);
        retroPriceLabel.Commit();
        commonShow(Which.Retro);
    }

    void commonShow(Which which) {
        _which = which;
        _clicked = false;
        // Only Redeem changes the caption; every other kind reads "BUY!".
        confirmLabel.text = (which == Which.Redeem) ? "REDEEM" : "BUY!";
        confirmLabel.Commit();
        // Each group compares against the single which, so exactly one content group ends up
        // active.
        itemContent.SetActive(which == Which.Item);
        clerkContent.SetActive(which == Which.Clerk);
        atmContent.SetActive(which == Which.ATM);
        iapItemContent.SetActive(which == Which.IAPItem);
        couponContent.SetActive(which == Which.Coupon);
        redeemContent.SetActive(which == Which.Redeem);
        retroContent.SetActive(which == Which.Retro);
        show();
    }

    public void OnConfirm() {
        if (!this.gameObject.activeSelf) {
            throw new UnityException("Confirm dialog not showing");
        }
        // Repeat taps are ignored until the next commonShow resets _clicked, so one showing
        // confirms once and starts at most one store purchase.
        if (_clicked) return;
        _clicked = true;
        switch (_which) {
        case Which.Item:
            soundManager.PlaySound(soundManager.registerSound);
            gameState.buyItem(_itemIdx);
            lobbyManager.GoBack();
            break;
        case Which.Clerk:
            soundManager.PlaySound(soundManager.registerSound);
            storeManager.onClerkBought(_clerkIdx);
            lobbyManager.GoBack();
            break;
        case Which.ATM:
            // GoBack runs in the callback for every result. On Failed, iapFailed is set first, so
            // GoBack shows the failure popup instead of restoring the previous window.
            iapManager.buyCoinIAP(CoinIAP.Descs[_iapItem], state => {
                switch (state) {
                case PurchaseState.Bought:
                    soundManager.PlaySound(soundManager.registerSound);
                    gameState.giveCoins(_amount);
                    break;
                case PurchaseState.Canceled:
                    break;
                case PurchaseState.Failed:
                    lobbyManager.iapFailed = true;
                    break;
                }
                lobbyManager.GoBack();
            });
            break;
        case Which.IAPItem:
            // The same int serves as an Item.Type for the store call and as the index passed to
            // giveItem.
            iapManager.buyItem((Item.Type)_iapItem, (PurchaseState state) => {
                switch (state) {
                case PurchaseState.Bought:
                    soundManager.PlaySound(soundManager.registerSound);
                    gameState.giveItem(_iapItem);
                    break;
                case PurchaseState.Canceled:
                    break;
                case PurchaseState.Failed:
                    lobbyManager.iapFailed = true;
                    break;
                }
                lobbyManager.GoBack();
            });
            break;
        case Which.Coupon:
            soundManager.PlaySound(soundManager.registerSound);
            storeManager.onUnlockedCoupon(_couponIdx);
            lobbyManager.GoBack();
            break;
        case Which.Redeem:
            soundManager.PlaySound(soundManager.buttonSound);
            storeManager.onRedeemedCoupon(_couponIdx);
            lobbyManager.GoBack();
            break;
        case Which.Retro:
            // Retro stays locked unless the state is Bought, because unlockRetro runs only in that
            // case.
            iapManager.buyRetro((PurchaseState state) => {
                switch (state) {
                case PurchaseState.Bought:
                    soundManager.PlaySound(soundManager.registerSound);
                    gameState.unlockRetro();
                    break;
                case PurchaseState.Canceled:
                    break;
                case PurchaseState.Failed:
                    lobbyManager.iapFailed = true;
                    break;
                }
                lobbyManager.GoBack();
            });
            break;
        }
    }
}
