/*
 * Drives the in-game store. Start binds the prebuilt clerk, ATM, item and coupon buttons by child
 * name, and the buy methods choose which popup to open from the game state. Confirmed results come
 * back through the on... methods, which update the state and refresh the affected button. Tab
 * switching also runs here.
 */
using UnityEngine;

public class StoreManager : MonoBehaviour 
{
    public ConfirmPopup confirmPopup;
    public BasePopup noCoinsPopup;
    public BasePopup tooManyCoinsPopup;

    public StoreTab tab;

    public Swiper itemSwiper;
    public Swiper clerkSwiper;
    public Swiper atmSwiper;
    public Swiper couponSwiper;

    public GameObject clerkIndicator;

    private GameState _state;
    private ClerkButton[] _clerkButtons;
    private CouponButton[] _couponButtons;

    void Start()
    {
        _state = PersistentObjects.gameState;

        _clerkButtons = new ClerkButton[Clerk.Descs.Length];
        for (int i = 0; i < _clerkButtons.Length; i++)
        {
            // Children must be named Clerk 0, Clerk 1 and so on, one for each entry in
            // Clerk.Descs; if one is missing, Find returns null and the GetComponent call throws.
            _clerkButtons[i] = clerkSwiper.transform.Find("Clerk " + i).GetComponent<ClerkButton>();
            _clerkButtons[i].setup(i);
        }
        updateClerkIndicator();
        // Opens the swiper at currentClerk / 2, so clerk 5 starts on position 2.
        clerkSwiper.setPosition(_state.currentClerk() / 2);

        for (int i = 0; i < CoinIAP.Descs.Length; i++)
        {
            atmSwiper.transform.Find("IAP " + i).GetComponent<CoinIAPButton>().setup(i);
        }

        for (int i = 0; i < Item.Descs.Length; i++)
        {
            itemSwiper.transform.Find("Item " + i).GetComponent<ItemButton>().setup(i);
        }

        // Coupon buttons are counted by the game state rather than by a descriptor table.
        _couponButtons = new CouponButton[_state.numCoupons()];
        for (int i = 0; i < _couponButtons.Length; i++)
        {
            _couponButtons[i] = couponSwiper.transform.Find("Coupon " + i).GetComponent<CouponButton>();
            _couponButtons[i].setup(i);
        }

        tab.enable();
    }

    public void updateClerkIndicator()
    {
        Vector3 newPos = _clerkButtons[_state.currentClerk()].transform.localPosition;
        newPos.z = -1;
        clerkIndicator.transform.localPosition = newPos;
    }

    public void buyItem(int idx)
    {
        // These two types open a popup only while the player owns none. For other items nothing
        // happens when canGiveItem is false, and the no-coins popup appears only when the item can
        // be given but not bought.
        if (Item.Descs[idx].type == Item.Type.PBBlaster || Item.Descs[idx].type == Item.Type.NukeAds)
        {
            // For IAPs, check whether the last purchase has been processed
            if (_state.numItems(idx) == 0)
            {
                confirmPopup.showIAPItem(idx);
            }
        }
        else if (_state.canGiveItem(idx))
        {
            // For normal items, check whether the player has too many
            // already and whether the player can afford it
            if (_state.canBuyItem(idx))
            {
                confirmPopup.showItem(idx);
            }
            else
            {
                noCoinsPopup.show();
            }
        }
    }

    public void buyClerk(int idx)
    {
        // Tapping a clerk that is already unlocked does nothing.
        if (! _state.clerkUnlocked(idx))
        {
            if (_state.canBuyClerk(idx))
            {
                confirmPopup.showClerk(idx);
            }
            else
            {
                noCoinsPopup.show();
            }
        }
    }

    // For ATMs
    public void buyCoins(int idx)
    {
        // Free ATM entries skip the coin cap check; paid ones first check that the coins would
        // fit.
        if (CoinIAP.Descs[idx].price > 0 && ! _state.canGiveCoins(CoinIAP.Descs[idx].amount))
        {
            tooManyCoinsPopup.show();
        }
        else
        {
            confirmPopup.showATM(idx);
        }
    }

    public void unlockCoupon(int idx)
    {
        if (_state.canUnlockCoupon(idx))
        {
            confirmPopup.showCoupon(idx, _state.couponPrice(idx));
        }
        else
        {
            noCoinsPopup.show();
        }
    }

    public void redeemCoupon(int idx)
    {
        confirmPopup.showRedeem(idx);
    }


    public void onClerkBought(int idx)
    {
        // Buying also selects the clerk, then the button and the indicator are refreshed to match.
        _state.buyClerk(idx);
        _state.switchClerk(idx);

        _clerkButtons[idx].setup(idx);
        updateClerkIndicator();
    }

    public void onUnlockedCoupon(int idx)
    {
        _state.unlockCoupon(idx);
        _couponButtons[idx].setup(idx);
    }

    public void onRedeemedCoupon(int idx)
    {
        _state.redeemCoupon(idx);
        _couponButtons[idx].setup(idx);
    }

    public void switchTab(StoreTab newTab)
    {
        // Picking the current tab again is ignored; tab may be null, and Unity's bool check also
        // treats a destroyed tab as absent.
        if (newTab != tab)
        {
            if (tab) {
                tab.disable();
            }

            newTab.enable();
            tab = newTab;
        }
    }
}
