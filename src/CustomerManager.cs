using System;
using System.Collections.Generic;
using UnityEngine;

// The four lines of customers: spawning, walking to the counter, being served and the powerups on them.
// Customers' sprites are parented to this object, which sits at the 2D layer's origin; their phantoms
// walk in the 3D world of GameManager.cam3D.
public class CustomerManager : MonoBehaviour
{
    #region Constants

    private const float KnockbackAmount = 0.15f;     // fraction of the line a served want pushes back
    private const float HalfoffTime = 10f;
    private const float TakeabreakTime = 10f;
    private const float TutorialArriveProgress = 0.2f;

    // each line runs, in cam3D's viewport, from the door (right) to the counter (left); line 0 on top
    private static float[] LineY = { 0.72f, 0.58f, 0.44f, 0.30f };
    private const float DoorX = 1.0f;
    private const float CounterX = 0.25f;

    #endregion

    #region Inspector

    public GameManager gameManager;
    public TutorialManager tutorialManager;
    public GameObject customerPrefab;

    #endregion

    #region Members

    [HideInInspector]
    public int currentLine;                          // the line the player throws at, set by the color wheel

    private List<Customer> _customers = new List<Customer>();
    private float _halfoffTimer;
    private float _takeabreakTimer;

    public bool halfoffActive {
        get { return _halfoffTimer > 0f; }
    }

    public bool takeabreakActive {
        get { return _takeabreakTimer > 0f; }
    }

    #endregion

    #region Update

    private void Update()
    {
        // the front customer of the current line has its bubble stroked
        Customer target = front(currentLine);
        foreach (Customer c in _customers) {
            if (c == target) {
                c.thoughtBubble.enableStroke();
            } else {
                c.thoughtBubble.disableStroke();
            }
        }

        if (gameManager.paused) {
            return;
        }

        float dt = Time.deltaTime;
        if (_halfoffTimer > 0f) {
            _halfoffTimer -= dt;
        }
        if (_takeabreakTimer > 0f) {
            _takeabreakTimer -= dt;
        }

        foreach (Customer c in _customers.ToArray()) {
            // an angry customer may have ended the game
            if (gameManager.paused) {
                break;
            }
            if (!_customers.Contains(c)) {
                continue;
            }
            c.move(dt, gameManager.customerSpeed, takeabreakActive);
            place(c);

            if (c.isTutorial && !c.tutorialArrived && c.progress >= TutorialArriveProgress) {
                c.tutorialArrived = true;
                tutorialManager.nextTutorialStep();
            }
            else if (c.progress >= 1f) {
                _customers.Remove(c);
                gameManager.angryCustomer();
                destroyCustomer(c);
            }
        }
    }

    #endregion

    #region Spawning

    public void spawnCustomer(int line, Desirable.Type[] wants, bool isTutorial)
    {
        Customer c = commonSpawn(line, wants, 0f, false, isTutorial);
        if (halfoffActive) {
            c.halve();
        }
    }

    public void spawnMMCustomer(int line, Desirable.Type[] wants, float progress)
    {
        Customer c = commonSpawn(line, wants, progress, true, false);
        c.showThoughtBubble(false);
    }

    Customer commonSpawn(int line, Desirable.Type[] wants, float progress, bool standing, bool isTutorial)
    {
        Customer c = ((GameObject)Instantiate(customerPrefab)).GetComponent<Customer>();
        c.sprite.transform.parent = transform;
        c.gameObject.SetActive(true);
        c.sprite.gameObject.SetActive(true);
        c.init(gameManager, line, wants, progress, standing, isTutorial);
        c.showThoughtBubble(true);
        _customers.Add(c);
        place(c);
        return c;
    }

    void destroyCustomer(Customer c)
    {
        _customers.Remove(c);
        Destroy(c.sprite.gameObject);
        Destroy(c.gameObject);
    }

    public void clearCustomers()
    {
        foreach (Customer c in _customers.ToArray()) {
            destroyCustomer(c);
        }
    }

    public void showAllThoughtBubbles(bool show)
    {
        foreach (Customer c in _customers) {
            c.showThoughtBubble(show);
        }
    }

    #endregion

    #region Lines

    // the phantom's position at this fraction of the line
    Vector3 linePos(int line, float progress)
    {
        float x = Mathf.Lerp(DoorX, CounterX, progress);
        return gameManager.cam3D.ViewportToWorldPoint(new Vector3(x, LineY[line], 0f));
    }

    void place(Customer c)
    {
        c.place(gameManager, linePos(c.line, c.progress));
    }

    // the customer of the line nearest the counter, or null
    Customer front(int line)
    {
        Customer best = null;
        foreach (Customer c in _customers) {
            if (c.line == line && (best == null || c.progress > best.progress)) {
                best = c;
            }
        }
        return best;
    }

    // the front-most customer of the line who wants this item now, or null
    Customer frontWanting(int line, Desirable.Type item)
    {
        Customer best = null;
        foreach (Customer c in _customers) {
            if (c.line == line && c.desired == item && (best == null || c.progress > best.progress)) {
                best = c;
            }
        }
        return best;
    }

    public Vector3 throwDest(float delay, int line)
    {
        return destFor(front(line), delay, line);
    }

    public Vector3 throwDestMM(float delay, int line, Desirable.Type item)
    {
        return destFor(frontWanting(line, item), delay, line);
    }

    Vector3 destFor(Customer c, float delay, int line)
    {
        if (c == null) {
            return linePos(line, 0f);
        }
        float speed = takeabreakActive ? 0f : gameManager.customerSpeed;
        return linePos(line, c.progressAfter(delay, speed));
    }

    // Double Trouble's rival: a random line that has customers, or null
    public int? selectRandomLine()
    {
        List<int> lines = new List<int>();
        for (int i = 0; i < 4; ++i) {
            if (front(i) != null) {
                lines.Add(i);
            }
        }
        if (lines.Count == 0) {
            return null;
        }
        return lines[UnityEngine.Random.Range(0, lines.Count)];
    }

    public Desirable.Type getDesired(int line)
    {
        return front(line).desired;
    }

    #endregion

    #region Serving

    public bool giveItem(int line, Desirable.Type item, bool thrownByPlayer, ref Vector3 sourcePos)
    {
        Customer c = front(line);
        if (c == null || c.desired != item) {
            return false;
        }
        sourcePos = c.sprite.transform.position;
        serve(c, thrownByPlayer);
        return true;
    }

    public bool giveItemMM(int line, Desirable.Type item)
    {
        Customer c = frontWanting(line, item);
        if (c == null) {
            return false;
        }
        serve(c, true);
        return true;
    }

    // the customer's present want is met: knocked back, or happy and gone once all are met
    void serve(Customer c, bool thrownByPlayer)
    {
        if (!c.meetWant()) {
            if (!gameManager.knockbacksDisabled) {
                c.knockBack(KnockbackAmount);
            }
            return;
        }
        happy(c, thrownByPlayer);
        if (c.isTutorial) {
            tutorialManager.nextTutorialStep();
        }
    }

    // served: leaves (out of the lines first, as happyCustomer may end the level)
    void happy(Customer c, bool thrownByPlayer)
    {
        _customers.Remove(c);
        gameManager.happyCustomer(c, thrownByPlayer);
        destroyCustomer(c);
    }

    #endregion

    #region Powerups

    public void speedyPowerup()
    {
        for (int i = 0; i < 4; ++i) {
            Customer c = front(i);
            if (c != null) {
                serve(c, true);
            }
        }
    }

    public void halfoffPowerup()
    {
        _halfoffTimer = HalfoffTime;
        foreach (Customer c in _customers) {
            if (!c.halved) {
                c.halve();
            }
        }
    }

    public void takeabreakPowerup()
    {
        _takeabreakTimer = TakeabreakTime;
    }

    public void pbBlasterPowerup()
    {
        foreach (Customer c in _customers.ToArray()) {
            if (_customers.Contains(c)) {
                c.wasPBB = true;
                happy(c, true);
            }
        }
    }

    public void turnOffPowerups()
    {
        _halfoffTimer = 0f;
        _takeabreakTimer = 0f;
    }

    #endregion
}
