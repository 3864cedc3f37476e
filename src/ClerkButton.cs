/*
 * Fills one store row for a clerk from Clerk.Descs and routes its clicks. A locked clerk goes to
 * the store's purchase flow, and an unlocked one becomes the active clerk with the indicator
 * refreshed. setup must run before OnClicked, because it caches the game state and sound manager
 * the click handler uses.
 */
using UnityEngine;

public class ClerkButton : MonoBehaviour {
    public tk2dSprite icon;
    public tk2dTextMesh nameLabel, descLabel, priceLabel;
    public GameObject locked;
    public StoreManager storeManager;

    private GameState gameState;
    private SoundManager soundManager;
    private int _clerkIdx;

    public void setup(int clerkIdx) {
        gameState = PersistentObjects.gameState;
        soundManager = PersistentObjects.soundManager;

        _clerkIdx = clerkIdx;
        locked.SetActive(!gameState.clerkUnlocked(clerkIdx));
        Clerk desc = Clerk.Descs[clerkIdx];
        icon.SetSprite(desc.spriteName);
        nameLabel.text = desc.name;
        descLabel.text = desc.description;
        priceLabel.text = desc.price.ToString();
        // The tk2d text meshes keep showing their old text until Commit rebuilds them.
        nameLabel.Commit();
        descLabel.Commit();
        priceLabel.Commit();
    }

    public void OnClicked() {
        soundManager.PlaySound(soundManager.buttonSound);
        if (!gameState.clerkUnlocked(_clerkIdx)) {
            storeManager.buyClerk(_clerkIdx);
        } else {
            gameState.switchClerk(_clerkIdx);
            storeManager.updateClerkIndicator();
        }            
    }
}
