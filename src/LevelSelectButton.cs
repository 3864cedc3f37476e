/*
 * One level tile on the select grid. init stores the level and its LevelManager, then shows either
 * the lock or the unlocked face with up to three stars and a number built from digit sprites.
 * reinit repeats this with the stored values after game data changes. A click asks the
 * LevelManager to play the stored level, so init must run first.
 */
using UnityEngine;

public class LevelSelectButton : MonoBehaviour {    
    public GameObject locked;
    public GameObject unlocked;
    public tk2dSprite digit0, digit1;
    public GameObject number100;
    public GameObject star0, star1, star2;

    LevelManager _levelManager;
    int _levelNumber;

    public void reinit() {
        init(_levelManager, _levelNumber);
    }

    public void init(LevelManager levelManager, int levelNumber) {
        _levelManager = levelManager;
        _levelNumber = levelNumber;
        GameState gameState = PersistentObjects.gameState;
        if (gameState.levelUnlocked(levelNumber)) {
            locked.SetActive(false);
            unlocked.SetActive(true);
            int stars = gameState.levelStars(levelNumber);
            // Each star turns on past its own threshold, so 2 stars shows star0 and star1.
            star0.SetActive(stars > 0);
            star1.SetActive(stars > 1);
            star2.SetActive(stars > 2);

            if (levelNumber < 10) {
                digit0.gameObject.SetActive(true);
                digit1.gameObject.SetActive(false);
                number100.gameObject.SetActive(false);
                // The digit sprites are named by their digit, so the number's string selects the
                // sprite.
                digit0.SetSprite(levelNumber.ToString());
                digit0.transform.localPosition = new Vector3(0, 0, 0);
            } else if (levelNumber < 100) {
                digit0.gameObject.SetActive(true);
                digit1.gameObject.SetActive(true);
                number100.gameObject.SetActive(false);
                digit0.SetSprite((levelNumber / 10).ToString());
                digit1.SetSprite((levelNumber % 10).ToString());
                // Each digit is shifted by half its own rendered width to either side of center,
                // so for 47 the "4" sits left and the "7" sits right.
                digit0.transform.localPosition = new Vector3(-digit0.renderer.bounds.extents.x, 0, 0);
                digit1.transform.localPosition = new Vector3(digit1.renderer.bounds.extents.x, 0, 0);
            } else {
                // Level 100 and above use the dedicated number100 object instead of digit sprites.
                digit0.gameObject.SetActive(false);
                digit1.gameObject.SetActive(false);
                number100.gameObject.SetActive(true);
            }
        } else {
            locked.SetActive(true);
            unlocked.SetActive(false);
        }
    }

    void OnClicked() {
        _levelManager.playLevel(_levelNumber);
    }
}
