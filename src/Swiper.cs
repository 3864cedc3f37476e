/*
 * Moves its object between fixed local positions along one axis in response to swipes. Update
 * follows one finger; once it travels more than minMovement pixels along the axis, one swipe fires
 * and tweens to the neighbouring position, with a duration set by swipe speed. The static CanFire
 * flag is shared by every swiper: it goes false on a swipe and returns true 0.05 s after the
 * finger lifts. Each position change is reported through onPositionChanged.
 */
using System.Collections;
using UnityEngine;
using System;

// Generic element that can be swiped to various positions
public class Swiper : MonoBehaviour
{
    public float SwipeTime = 1f;
    public float[] Positions;
    public float minMovement = 100.0f;
    public bool isVertical;
    public Action<int> onPositionChanged;

    private int _currentPosition;
    private Vector2 _startPos;
    private int _swipeID = -1;
    private float _startTime;
    private bool _swiped;
    private float _dpi;
    private static bool CanFire = true;   

    /// <summary>
    /// Turns tk2d button firing back on only when no swiper is mid-swipe or inside the delay after
    /// one.
    /// </summary>
    public static void SetCanFireButton()
    {
        if (CanFire)
        {
            tk2dButton.CanFireButton(true); 
        }
    }    

    void Start()
    {
        // Screen.dpi reports 0 when unknown, which would make the swipe speed divide by zero.
        _dpi = Screen.dpi;
        if (_dpi == 0)
        {
            // Fallback for no Retina
            _dpi = 160f;
        }
    }

    void Update()
    {
        foreach (Touch touch in Input.touches)
        {
            Vector2 position = touch.position;
            // Only the first touch to begin while none is tracked is followed; other fingers are
            // ignored until it ends.
            if (touch.phase == TouchPhase.Began && _swipeID == -1)
            {
                _swipeID = touch.fingerId;
                _startPos = position;
                _startTime = Time.time;
            }
            else if (touch.fingerId == _swipeID)
            {
                float movement = isVertical ? (position.y - _startPos.y) : (position.x - _startPos.x);
                // _swiped limits each touch to a single swipe, however far it travels.
                if (!_swiped && touch.phase == TouchPhase.Moved && Mathf.Abs(movement) > minMovement)
                {
                    tk2dButton.CanFireButton(false);
                    CanFire = false;
                    _swiped = true;
                    // Speed in inches per second: 320 px at 160 dpi over 0.25 s gives 8. A swipe
                    // in the frame it began divides by zero, giving infinity, which calcSwipeTime
                    // clamps to its shortest duration.
                    float swipeSpeed = Mathf.Abs(movement) / _dpi / (Time.time - _startTime);
                    // Positive movement is rightward or upward on screen; right and down step back
                    // toward index 0, while left and up step forward.
                    if (movement > 0)
                    {
                        if (isVertical)
                        {
                            SwipeUp(swipeSpeed);
                        }
                        else
                        {
                            SwipeRight(swipeSpeed);
                        }
                    }
                    else
                    {
                        if (isVertical)
                        {
                            SwipeDown(swipeSpeed);
                        }
                        else
                        {
                            SwipeLeft(swipeSpeed);
                        }
                    }
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    // Tracking ends whether or not a swipe fired.
                    _swipeID = -1;
                    _swiped = false;
                    StartCoroutine(delaySetCanFire());
                }
            }
        }
    }

    IEnumerator delaySetCanFire()
    {
        yield return new WaitForSeconds(0.05f);
        CanFire = true;        
    }   

    public void setPosition(int idx)
    {
        // Jumps without a tween and clamps out-of-range indices: with 3 positions, 5 becomes 2 and
        // -1 becomes 0. Listeners are notified even when the index is unchanged.
        if (idx < 0) { idx = 0; }
        if (idx > Positions.Length - 1) { idx = Positions.Length - 1; }

        _currentPosition = idx;

        Vector3 finalPos = transform.localPosition;
        if (isVertical)
        {
            finalPos.y = Positions[_currentPosition];
        }
        else
        {
            finalPos.x = Positions[_currentPosition];
        }

        transform.localPosition = finalPos;

        if (onPositionChanged != null)
        {
            onPositionChanged(_currentPosition);
        }
    }

    protected float calcSwipeTime(float swipeSpeed)
    {
        // With SwipeTime 1, 8 in/s gives 4 / 8 = 0.5 s, while 1 in/s gives 4, clamped to 3 s.
        return Mathf.Clamp(SwipeTime * (4 / swipeSpeed), 0.3f, 3f);
    }

    protected virtual void SwipeLeft(float swipeSpeed)
    {
        // At the last position the swipe is ignored and no notification is sent.
        if (Positions.Length > 0 && _currentPosition != Positions.Length - 1)
        {
            _currentPosition++;
            iTween.MoveTo(gameObject, iTween.Hash("x", Positions[_currentPosition], "islocal", true, "time", calcSwipeTime(swipeSpeed), "easeType", "easeOutCubic"));

            if (onPositionChanged != null)
            {
                onPositionChanged(_currentPosition);
            }
        }        
    }

    protected virtual void SwipeRight(float swipeSpeed) 
    {
        // At position 0 the swipe is ignored.
        if (Positions.Length > 0 && _currentPosition != 0)
        {
            _currentPosition--;
            iTween.MoveTo(gameObject, iTween.Hash("x", Positions[_currentPosition], "islocal", true, "time", calcSwipeTime(swipeSpeed), "easeType", "easeOutCubic"));

            if (onPositionChanged != null)
            {
                onPositionChanged(_currentPosition);
            }
        }
    }

    protected virtual void SwipeUp(float swipeSpeed) 
    {
        if (Positions.Length > 0 && _currentPosition != Positions.Length - 1)
        {
            _currentPosition++;
            iTween.MoveTo(gameObject, iTween.Hash("y", Positions[_currentPosition], "islocal", true, "time", calcSwipeTime(swipeSpeed), "easeType", "easeOutCubic"));

            if (onPositionChanged != null)
            {
                onPositionChanged(_currentPosition);
            }
        }  
    }

    protected virtual void SwipeDown(float swipeSpeed) 
    {
        if (Positions.Length > 0 && _currentPosition != 0)
        {
            _currentPosition--;
            iTween.MoveTo(gameObject, iTween.Hash("y", Positions[_currentPosition], "islocal", true, "time", calcSwipeTime(swipeSpeed), "easeType", "easeOutCubic"));

            if (onPositionChanged != null)
            {
                onPositionChanged(_currentPosition);
            }
        }        
    }
}
