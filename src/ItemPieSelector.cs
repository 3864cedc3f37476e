/*
 * Drives a radial item menu. updateUsable turns item buttons on, in a fixed unlock order, up to
 * gameManager.itemsUsable. The hover overrides track which button a press started on and throw
 * that item if the press is released on the same button. Button indices from the base class are
 * 1-based, with 0 meaning no button. Awake must run before updateUsable, because it allocates
 * _buttonsEnabled. The Peanut Butter Blaster button has its own sprite state and a whole-second
 * cooldown counter.
 */
using System;
using UnityEngine;

public class ItemPieSelector : BasePieSelector {

    #region Constants

    private const string PBBButtonOff = "PeanutButterBites-Background-Faded";
    private const string PBBButtonOn = "PeanutButterBites-Background";
    private const string PBBIconOff = "PeanutButterBites-Button-Selected";
    private const string PBBIconOn = "PeanutButterBites-Button";

    #endregion

    #region Inspector

    public GameManager gameManager;

    public GameObject[] selectedSprites;
    public GameObject[] iconSprites;

    public tk2dSprite pbbButton;
    public tk2dSprite pbbIcon;
    public GameObject pbbCollider;
    public tk2dTextMesh pbbCooldownCounter;

    #endregion

    #region Fields

    private int _previousHover = 0;
    private int _startHover = 0;

    /// <summary>
    /// Sized from selectedSprites, so selectedSprites and iconSprites need at least as many entries
    /// as EnabledMap.
    /// </summary>
    private bool[] _buttonsEnabled;
    private int _lastCooldownCount = -1;
    #endregion

    #region Update methods

    /// <summary>
    /// Indexed by hover index minus one.
    /// </summary>
    private static Desirable.Type[] ButtonsToTypes = 
        new []{Desirable.Type.Soda, Desirable.Type.Game, Desirable.Type.Video, Desirable.Type.Popcorn, Desirable.Type.CDB};
    /// <summary>
    /// The order in which buttons unlock. With itemsUsable = 2, buttons 2 (Video) and 1 (Game) are
    /// enabled and the other three stay off.
    /// </summary>
    private static int[] EnabledMap = new []{2,1,4,3,0};
    private void Awake() {
        _buttonsEnabled = new bool[selectedSprites.Length];
    }
    public void updateUsable() {
        for (int i = 0; i < EnabledMap.Length; i++) {
            int idx = EnabledMap[i];
            bool enable = i < gameManager.itemsUsable;
            iconSprites[idx].SetActive(enable);
            _buttonsEnabled[idx] = enable;
        }
    }

    public void updatePBB(bool active) {
        var state = PersistentObjects.gameState;
        // The button counts as available while the item can be used, or while the player has never
        // tried it.
        var available = state.canUseItem((int)Item.Type.PBBlaster) || !state.haveTriedPBBlaster();
        if (available && active) {
            pbbButton.SetSprite(PBBButtonOn);
            pbbIcon.SetSprite(PBBIconOn);
            pbbCollider.SetActive(true);
        } else {
            pbbButton.SetSprite(PBBButtonOff);
            pbbIcon.SetSprite(PBBIconOff);
            // An unavailable button keeps its collider on. An available button that is not active
            // has its collider off.
            pbbCollider.SetActive(!available);
        }
        pbbCooldownCounter.gameObject.SetActive(false);
        // Resetting to -1 forces the next updatePBBCooldown call to redraw and show the counter.
        _lastCooldownCount = -1;
    }

    public void updatePBBCooldown(float cooldownTime) {
        if (!PersistentObjects.gameState.canUseItem((int)Item.Type.PBBlaster)) return;
        // Rounds up, so 2.1 and 2.9 seconds both display 3, and the text is rewritten only when
        // that whole number changes.
        var c = (int)Mathf.Ceil(cooldownTime);
        if (c != _lastCooldownCount) {
            pbbCooldownCounter.gameObject.SetActive(true);
            _lastCooldownCount = c;
            pbbCooldownCounter.text = c.ToString();
            pbbCooldownCounter.Commit();
        }
    }

    protected override void updateHover(float theta, float r) {
        base.updateHover(theta, r);
        if (_hoveringOver != _previousHover) {
            // A hover only begins on an enabled button, and only when no hover is already in
            // progress. The starting button's selected sprite is hidden while the pointer is over
            // it.
            if (_startHover == 0 && _hoveringOver != 0 && _buttonsEnabled[_hoveringOver-1]) {
                _startHover = _hoveringOver;        // I just started hovering
                selectedSprites[_startHover-1].SetActive(false);
            }
            else if (_startHover != 0) {
                // Shows the starting button's sprite again when the pointer leaves it, and hides
                // it again when the pointer returns.
                selectedSprites[_startHover-1].SetActive(_hoveringOver != _startHover);
            }
            _previousHover = _hoveringOver;
        }
    }

    protected override void endHover() {
        if (_startHover > 0) {
            // The item is thrown only if the release happens on the same button where the hover
            // began.
            if (_hoveringOver == _startHover) {
                gameManager.throwItem(ButtonsToTypes[_startHover-1], true);
            }
            selectedSprites[_startHover-1].SetActive(true);
            _startHover = 0;
        }
        _previousHover = 0;
        base.endHover();
    }
    #endregion
}
