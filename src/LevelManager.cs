/*
 * Builds the paged level select grid. Start lays out pages of 6 by 3 buttons for 100 levels, one
 * page per swiper position, between corner markers picked by screen aspect, and opens the page
 * holding the last played level. The swiper reports page changes to onSwiperPositionChanged, which
 * highlights one pager dot. Buttons call playLevel, and reinitButtons refreshes every button after
 * saved data changes.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {
    const int ButtonsAcross = 6;
    const int ButtonsDown = 3;
    const int ButtonsPerPage = ButtonsAcross * ButtonsDown;
    const int NumLevels = 100;
    /// <summary>
    /// Ceiling division gives (100 + 18 - 1) / 18 = 6 pages, and the last page holds levels 91 to
    /// 100.
    /// </summary>
    const int NumPages = (NumLevels + ButtonsPerPage - 1) / ButtonsPerPage;
    
    public Camera cam2D;
    public GameObject levelSelectButtonPrefab;
    public Swiper levelSwiper;
    public GameObject backButton, bgCustomers, bgProducts;
    public GameObject buttonsTL, buttonsBR;
    public GameObject buttonsTLHD, buttonsBRHD;
    public tk2dSprite[] pagerDots;

    GameObject[] _buttonPages;

    void Start() {
        // Both points lie on the bottom edge of the viewport. Only their x values are used, to
        // measure the visible width in world units.
        Vector3 topLeft = cam2D.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 bottomRight = cam2D.ViewportToWorldPoint(new Vector3(1, 0, 0));
        float pageWidth = bottomRight.x - topLeft.x;
        
        Vector3 temp;
        temp = backButton.transform.localPosition;
        temp.x = topLeft.x;
        backButton.transform.localPosition = temp;
        temp = bgCustomers.transform.localPosition;
        temp.x = topLeft.x;
        bgCustomers.transform.localPosition = temp;
        temp = bgProducts.transform.localPosition;
        temp.x = bottomRight.x;
        bgProducts.transform.localPosition = temp;

        Vector3 buttonTopLeft, buttonBottomRight;
        // Screens wider than 1.6 to 1, such as 16:9 at about 1.78, use the HD corner markers.
        if ((float)Screen.width / (float)Screen.height > 1.6) {
            buttonTopLeft = buttonsTLHD.transform.position;
            buttonBottomRight = buttonsBRHD.transform.position;
        } else {
            buttonTopLeft = buttonsTL.transform.position;
            buttonBottomRight = buttonsBR.transform.position;
        }
        buttonTopLeft.z = buttonBottomRight.z = 0;

        // There has to be one dot per page.
        if (pagerDots.Length != NumPages) {
            throw new UnityException("You have to do something about those dots man");
        }
        foreach (tk2dSprite dot in pagerDots) dot.ForceBuild();

        _buttonPages = new GameObject[NumPages];
        float[] offsets = new float[NumPages];
        for (int p = 0; p < _buttonPages.Length; p++) {
            // Page p sits p widths to the right, and swiper position p is the negative of that.
            // For page 2 the page is at +2 widths and the position is -2 widths, which brings that
            // page into view.
            offsets[p] = -p * pageWidth;
            GameObject page = new GameObject("Page " + p);
            _buttonPages[p] = page;
            page.transform.parent = levelSwiper.transform;
            page.transform.localPosition = new Vector3(-offsets[p], 0, 0);
            // Page p starts at level 1 + 18p, so page 1 starts at 19.
            int curLevel = 1 + p * ButtonsPerPage;
            for (int y = 0; y < ButtonsDown; y++) {
                // Rows spread evenly between the corner y values: y / (3 - 1) gives fractions 0,
                // 0.5 and 1.
                float buttonY = Mathf.Lerp(buttonTopLeft.y, buttonBottomRight.y, (float)y / (ButtonsDown - 1));
                for (int x = 0; x < ButtonsAcross; x++) {
                    float buttonX = Mathf.Lerp(buttonTopLeft.x, buttonBottomRight.x, (float)x / (ButtonsAcross - 1));
                    GameObject obj = Instantiate(levelSelectButtonPrefab) as GameObject;
                    LevelSelectButton button = obj.GetComponent<LevelSelectButton>();
                    button.transform.parent = page.transform;
                    button.transform.localPosition = new Vector3(buttonX, buttonY, 0);
                    button.init(this, curLevel);
                    curLevel++;
                    // Both breaks end the grid after level 100. Page 5 fills row 0 with levels 91
                    // to 96, puts 97 to 100 in row 1, and leaves the other slots empty.
                    if (curLevel > NumLevels) break;
                }
                if (curLevel > NumLevels) break;
            }            
        }
        levelSwiper.Positions = offsets;
        levelSwiper.onPositionChanged += onSwiperPositionChanged;
        // Integer division picks the page: a last played level of 37 gives 36 / 18 = 2.
        levelSwiper.setPosition(((PersistentObjects.gameState.lastPlayedLevel - 1) / ButtonsPerPage));
    }

    public void reinitButtons() {
        LevelSelectButton[] buttons = levelSwiper.gameObject.GetComponentsInChildren<LevelSelectButton>();
        foreach (LevelSelectButton button in buttons) {
            button.reinit();
        }
    }

    public void playLevel(int level) {
        PersistentObjects.soundManager.FadeOutMusic(0.1f);        
        PersistentObjects.gameState.levelToLoad = level;
        // Level -1 loads the retro screen instead of the normal game screen.
        if (level == -1) {
            NotificationCenter.Post(NotificationType.LoadLevel, "RetroGameScreen");
        } else {
            NotificationCenter.Post(NotificationType.LoadLevel, "GameScreen");
        }
    }

    public void onSwiperPositionChanged(int pos) {
        for (int i = 0; i < pagerDots.Length; i++) {
            // The current page's dot is fully opaque and the others are half transparent.
            if (i == pos) {
                pagerDots[i].SetSprite("Page-Dot");
                pagerDots[i].color = new Color(1, 1, 1, 1);
            } else {
                pagerDots[i].SetSprite("Page-Dot-2");
                pagerDots[i].color = new Color(1, 1, 1, 0.5f);
            }
        }
    }
}
