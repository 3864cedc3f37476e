/*
 * Drives one coin pack row in the store. Packs with a nonzero price show a dollar price and pass
 * clicks to StoreManager.buyCoins. Zero-priced packs are like rewards keyed by iapID ("FV", "CDB"
 * or "Fryza"): they open a link, grant coins and then show as liked. The _liked flag, read from
 * GameState in setup and set by switchToLiked, makes later clicks on a liked entry do nothing.
 * setup must run first, because it caches the index and sound manager.
 */
using UnityEngine;

public class CoinIAPButton : MonoBehaviour {
    public tk2dSprite icon;
    public tk2dTextMesh nameLabel, priceLabel;
    public GameObject buyButton, likeButton;
    public StoreManager storeManager;

    SoundManager soundManager;
    int _iapIdx;
    bool _liked;

    public void setup(int iapIdx) {
        soundManager = PersistentObjects.soundManager;

        _iapIdx = iapIdx;
        CoinIAP desc = CoinIAP.Descs[iapIdx];
        icon.SetSprite(desc.spriteName);
        // A zero price marks a like entry. Any iapID other than the three checked here throws, and
        // OnClicked repeats the same three checks.
        if (desc.price == 0) {
            // Like us!
            GameState gameState = PersistentObjects.gameState;
            _liked = false;
            if (desc.iapID == "FV") {
                _liked = gameState.didLikeFV();
            } else if (desc.iapID == "CDB") {
                _liked = gameState.didLikeCDB();
            } else if (desc.iapID == "Fryza") {
                _liked = gameState.didLikeFryza();
            } else {
                throw new UnityException("Consistency failure");
            }
            if (_liked) {
                switchToLiked();
            } else {
                // An amount of 10, for example, shows "+10 coins", and the like button takes the
                // buy button's place.
                nameLabel.text = string.Format("+{0} coins", desc.amount);
                nameLabel.Commit();
                buyButton.SetActive(false);
                likeButton.SetActive(true);
            }
        } else {
            buyButton.SetActive(true);
            likeButton.SetActive(false);
            nameLabel.text = string.Format("{0} coins", desc.amount);
            nameLabel.Commit();
            // The decimal price is printed after a dollar sign, so 0.99 shows as "$0.99".
            priceLabel.text = string.Format("${0}", desc.price);
            priceLabel.Commit();
        }
    }

    public void OnClicked() {
        CoinIAP desc = CoinIAP.Descs[_iapIdx];
        if (desc.price == 0) {
            // Like us!
            if (!_liked) {
                Application.OpenURL(desc.facebookLink);
                // Coins are granted as soon as the link opens. The GameState like flag set below
                // lets the next setup show this entry as liked.
                PersistentObjects.gameState.giveCoins(desc.amount);
                soundManager.PlaySound(soundManager.registerSound);
                switchToLiked();
                if (desc.iapID == "FV") {
                    PersistentObjects.gameState.likeFV();
                } else if (desc.iapID == "CDB") {
                    PersistentObjects.gameState.likeCDB();
                } else if (desc.iapID == "Fryza") {
                    PersistentObjects.gameState.likeFryza();
                } else {
                    throw new UnityException("Consistency failure");
                }
            }
        } else {
            soundManager.PlaySound(soundManager.buttonSound);
            storeManager.buyCoins(_iapIdx);
        }
    }

    /// <summary>
    /// Puts "LIKED" in the buy button's price slot and clears the name. Setting _liked stops any
    /// further grants from this row.
    /// </summary>
    void switchToLiked() {
        likeButton.SetActive(false);
        buyButton.SetActive(true);
        priceLabel.text = "LIKED";
        priceLabel.Commit();
        nameLabel.text = string.Empty;
        nameLabel.Commit();
        _liked = true;
    }
}
