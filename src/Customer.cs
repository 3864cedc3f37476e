using System;
using UnityEngine;

// One customer. Its own transform is its "phantom" in the 3D world seen by GameManager.cam3D;
// its sprite (with the ThoughtBubble as a child) is the 2D picture that
// GameManager.updateRepresentative places from the phantom.
public class Customer : MonoBehaviour
{
    #region Constants

    private const float KnockbackSpeed = 0.75f;  // fraction of the line a second while pushed back

    #endregion

    #region Components

    public tk2dSprite sprite;
    public ThoughtBubble thoughtBubble;

    #endregion

    #region Members

    [HideInInspector]
    public int line;                             // 0..3
    [HideInInspector]
    public float progress;                       // 0 at the door .. 1 at the counter
    [HideInInspector]
    public bool standing;                        // Memory Match: stays where it was put
    [HideInInspector]
    public bool isTutorial;                      // the game tutorial's customer
    [HideInInspector]
    public bool tutorialArrived;                 // told the tutorial it has walked in
    [HideInInspector]
    public bool halved;                          // half-off already applied
    [HideInInspector]
    public bool wasPBB;                          // served by the PBBlaster: drops no pickup

    private Desirable.Type[] _wants;
    private int _wantIndex;
    private float _knockback;                    // fraction still to be pushed back

    #endregion

    #region Methods

    public void init(GameManager gameManager, int line, Desirable.Type[] wants, float progress, bool standing, bool isTutorial)
    {
        this.line = line;
        this.progress = progress;
        this.standing = standing;
        this.isTutorial = isTutorial;
        tutorialArrived = false;
        halved = false;
        wasPBB = false;
        _wants = (Desirable.Type[])wants.Clone();
        _wantIndex = 0;
        _knockback = 0f;
        thoughtBubble.gameManager = gameManager;
        thoughtBubble.init(desired, line);
    }

    // the item it wants now
    public Desirable.Type desired {
        get { return _wants[_wantIndex]; }
    }

    public int wantsLeft {
        get { return _wants.Length - _wantIndex; }
    }

    // the want it has now is met; true once all are met
    public bool meetWant()
    {
        _wantIndex++;
        if (_wantIndex >= _wants.Length) {
            return true;
        }
        thoughtBubble.switchIcon(desired);
        return false;
    }

    // drops half of what it still wants (the last ones), keeping at least one
    public void halve()
    {
        halved = true;
        int keep = wantsLeft - wantsLeft / 2;
        Array.Resize(ref _wants, _wantIndex + keep);
    }

    public void knockBack(float amount)
    {
        _knockback += amount;
    }

    // walks (unless standing or on a break) and is pushed back; the fraction it will be at
    public void move(float dt, float speed, bool onBreak)
    {
        if (_knockback > 0f) {
            float d = Mathf.Min(_knockback, KnockbackSpeed * dt);
            _knockback -= d;
            progress = Mathf.Max(0f, progress - d);
        }
        else if (!standing && !onBreak) {
            progress += speed * dt;
        }
    }

    // where it will be after the delay at this speed
    public float progressAfter(float delay, float speed)
    {
        return standing || _knockback > 0f ? progress : Mathf.Min(1f, progress + speed * delay);
    }

    public void place(GameManager gameManager, Vector3 phantomPos)
    {
        transform.position = phantomPos;
        // nearer the counter, and lower lines, are drawn in front
        gameManager.updateRepresentative(transform, sprite.transform, 2f - progress + 0.1f * (3 - line));
    }

    public void showThoughtBubble(bool show)
    {
        thoughtBubble.gameObject.SetActive(show);
    }

    #endregion
}
