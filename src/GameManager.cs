using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    private enum GeneratorState
    {
        Random,
        Doubles,
        Triples,
        Quads,
        Zigzag,
        MAX
    }

    private const int MinScore = 1000;
    private const int MaxScore = 10000;
    private const int MaxZigLength = 12;
    private const float CustomerTimeDelta = 0.05f;
    private const float ThrowDelay = 0.5f;
    private const float MaxScale = 4.6f;
    private const float SlowpokeTime = 20.0f;

    private const float ItemPickupSpawnChance = 0.01f;
    private const float ItemPickupSpawnChanceRetro = 0.08f;
    private const float CoinPickupSpawnChance1_20 = 2.5f;
    private const float CoinPickupSpawnChance21_ = 4.0f;
    private const float CoinPickupSpawnChanceMM = 0.1f;
    private const float CoinPickupSpawnChanceRetro = 0.25f;

    private const float PBBCooldownLength = 30.0f;

    private const int PowerupBuyPriceMultiplier = 2;

    private const float CookieBashCustomerDelayScale = 1.2f;
    private const int CookieBashAngryTakeAmount = 0;

    private const float RushHourCustomerSpeedScale = 1.3f;
    private const float RushHourCustomerDelayScale = 0.5f;

    private const float ZombieClerkCustomerScale = 0.9f;

    private const int MemoryMatchMemorizeTime = 10; // in seconds

    private const int EndlessLevelStart = 20;
    private const int EndlessCustomersToNext = 3;
    private const float EndlessScoreComboTime = 1.0f; // in seconds

    private const int EndlessScoreBase = 10;

    private const float DoubleTroubleCoinSpawnScale = 2.0f;

    private static int[] ScoreThresholds = { MinScore, 4600, 8200 };

    private static float[] MemoryMatchMinPercentages = { 0.0f, 0.0f, 0.15f, 0.0f };
    private static float[] MemoryMatchMaxPercentages = { 0.95f, 0.95f, 0.93f, 0.9f };

    private static float[][] RawStateChances = {
        new float[]{ 1.1f,            0.0f,            0.0f,            0.0f,             0.0f}, 
        new float[]{ 0.6f,           0.41f,            0.0f,            0.0f,             0.0f}, 
        new float[]{ 0.5f,            0.3f,           0.21f,            0.0f,             0.0f},
        new float[]{ 0.4f,           0.27f,            0.2f,           0.14f,             0.0f},
        new float[]{ 0.3f,           0.25f,           0.15f,            0.1f,            0.21f},
    };
    private static float[][] StateChances;

    static GameManager()
    {
        // accumulate the raw chances so a single random roll can pick a state
        StateChances = new float[RawStateChances.Length][];
        for (int i = 0; i < RawStateChances.Length; ++i)
        {
            StateChances[i] = new float[RawStateChances[i].Length];
            float total = 0.0f;
            for (int j = 0; j < StateChances[i].Length; ++j)
            {
                total += RawStateChances[i][j];
                StateChances[i][j] = total;
            }
        }
    }

    public Camera cam2D, cam3D;                  // 2D and 3D orthographic cameras
    public TutorialManager tutorialManager;      // game object that holds tutorial UI, reference needed
    public CustomerManager customerManager;      // game object that holds customer prefab instances, reference needed
    public GameCounterManager gameCounters;      // game object that holds various counters to show - number of angry people, etc
    public ColorPieSelector colorWheel;          // game object that rotates to the selectable colors
    public ItemPieSelector itemWheel;            // game object that holds powerups/weapons, reference needed for cooldown
    public tk2dSprite clerkDisplay;              // 2d sprite that displays the current clerk
    public tk2dSprite bossDisplay;               // 2d sprite that displays the current boss
    public GameObject confirmDialog;             // panel that holds the quit/retry confirm
    public tk2dTextMesh confirmText;             // text that holds the confirm message
    public LevelEndDoors levelEndDoors;          // game object that holds the end level doors
    public LevelEndTallies levelEndTallies;      // game object that handles end level collection tallies
    public Modalizer modalizer;                  // button colliders
    public LevelText levelText;                  // text that shows up to announce level number
    public MemoryMatchText memoryMatchText;      // text that shows to announce the memorize customers phase
    public GameObject gameOverScreen;            // active when the focus is the game over dialog
    public GameObject gameOverPBBButton;         // PBB buy button for gameover
    public GameObject gameOverStoreTease;        // store tease shown on gameover when PBB is already owned
    public GameObject levelEndPBBButton;         // PBB buy button for end level
    public GameObject levelEndNextLevelButton;   // Button to show the next level for infinite/retro levels
    public GameObject pauseScreen;               // active when the focus is the pause dialog for pausing
    public tk2dTextMesh pauseLevelNum;           // text on the pause screen for level number
    public tk2dTextMesh pauseRandomSeed;         // text on the pause screen for the debug seed
    public GameObject pbbIAPDialog;              // panel for the PBB buy dialog
    public tk2dTextMesh pbbIAPPrice;             // text object for the PBB price
    public GameObject pbbIAPFailure;             // if PBB iap fails, inform player
    public GameObject powerupDialog;             // active when the focus is the powerup purchase dialog for too poor
    public tk2dTextMesh powerupDialogTitle;      // which powerup it is
    public tk2dTextMesh powerupDialogPrice;      // how much it would cost 
    public Transform throwableSource;            // where throwables are phantom-spawned at, set from ThrowSpawn gameobject
    public Transform bossThrowableSource;        // where throwables are phantom-spawned at, set from ThrowSpawn gameobject
    public GameObject throwablePhantomLayer;     // Phatom layer parent object
    public GameObject throwableSpriteLayer;      // Actual sprite layer parent object
    public GameObject ThrowableSpritePrefab;
    public GameObject ThrowablePhantomPrefab;
    public GameObject pickupSpriteLayer;
    public GameObject PickupPrefab;
    public GameObject scoreSpriteLayer;
    public GameObject ScorePrefab;
    System.Random _randomizer = new System.Random();        // to enable us setting seeds
    [HideInInspector]
    public int gameMode;                         // mode of play
    GameState gameState;                         // for getting info about lvl/coins and increasing to nxt lvl
    SoundManager soundManager;                   // to play sounds
    float _screenLeft;                           // cached value for screen 2d position left
    float _screenBottom;                         // cached value for screen 2d position bottom
    float _screenWidth;                          // cached value for screen 2d width
    float _screenHeight;                         // cached value for screen 2d height
    bool _paused;                                // if game is paused
    int _numAngry;                               // the number of customers that are angry
    float _wrongItemDelay;                       // prevent clicks from happening when they throwerize wrong items
    float _pbbCooldown;                          // cooldown for the pbb
    int _customersServed;                        // how many customers we have served in this level
    float _levelStartTime;                       // time at which the level was started, for level end calulations
    float _levelEndTime;                         // time at which the level was ended , for level end calulations
    int _randomSeed;                             // random seed for the level
    float _slowpokeTimer;                        // keep track of how much time is left on the slowpoke

    float _itemPickupSpawnChance;                // chance to spawn a pickup after each customer is served
    float _coinPickupSpawnChance;                // chance to spawn a coin pickup after each customer is served

    int _customerStatesEnabled;                  // this affects how the customers are generated
    float _nextCustomerSpawnTime;                // used in the customer spawn coroutine
    float _customerTime;                         // timing for the customer spawn coroutine
    float _timeBetweenCustomers;                 // base delta for the next customer spawn

    public int level {                           // current level number
        get;
        private set;
    }

    public int itemsPerCustomer {                // how many items a customer can want at most
        get;
        private set;
    }

    public int itemsUsable {                     // how many different items are in play
        get;
        private set;
    }

    public float customerSpeed {                 // speed for how fat the customers walk, with the slowpoke factor
        get {
            if (_slowpokeTimer > 0.0f) {
                return _customerSpeed / 2.0f;
            } else {
                return _customerSpeed;
            }
        }
        private set {
            _customerSpeed = value;
        }
    }
    float _customerSpeed;

    public bool knockbacksDisabled {
        get {
            return gameMode == GameMode.RushHour;
        }
    }

    public bool paused {
        get {
            return _paused;
        }
    }

    public int customersThisLevel {              // how many customers to be spawned this level
        get {
            return _customersThisLevel;
        }
    }

    int _customersThisLevel;                     // how many customers are left to spawn this level
    int _customersLeftToSpawn;                   // how many customers are left to spawn this level
    int _bossCustomersServed;                    // how many customers were served during boss mode 
    public int bossCustomersServed {
        get {
            return _bossCustomersServed;
        }
    }
    public int customersServed {
        get {
            return _customersServed;
        }
    }
    public int cookiesCollected {                // how many cookies have been collected this level
        get {
            return _cookiesCollected;
        }
    }
    int _cookieTarget;                           // how many cookies we must collect this level
    int _cookiesCollected;
    public int cookieTarget {
        get {
            return _cookieTarget;
        }
    }
    public int timeLastLevelTook {
        get {
            return (int)Mathf.Ceil(_levelEndTime - _levelStartTime);
        }
    }

    int _bossCurrentLine;                        // where the last throw for boss came from!
    float _bossThrowTimer;                       // how long till the next throw?
    float _bossThrowRate = 3.0f;                 // stopwatch for boss
    float _bossMatchTime;                        // how much time is left

    int _endlessLevel;                           // moves every 3 customers gone by like normal levels
    int _endlessCustomersToNext;                 // how many customers to go before blitz level is upgraded
    int _scoreItemsThrown;                       // how many times the player tried throwing items
    int _scoreItemsRight;                        // how many times the player threw the item right
    float _scoreLastThrowTime;                   // time at which the player last threw an item right
    int _scoreMultiplier = 1;                    // current multiplier
    int _scoreRetro;                             // score this level

    public int retroScore {
        get {
            return _scoreRetro;
        }
    }

    int _throwableFreelistIdx;                   // frees up throwables to be reused
    ArrayList _throwableFreelist;
    Hashtable _allThrowables;

    int _pickupFreelistIdx;                      // frees up pickups to be reused
    ArrayList _pickupFreelist;
    Hashtable _allPickups;

    int _scoreFreelistIdx;                       // frees up ScoreNumbers to be reused
    ArrayList _scoreFreelist;
    Hashtable _allScores;

    bool _confirmingQuit;                        // what we're confirming, either RETRY or QUIT
    bool _gameOver;                              // if the game is over for this level, doors decisions
    bool _pbbIAPGameOver;                        // pbb buy was initiated from gameover dialog
    bool _pbbIAPLevelEnd;                        // pbb buy was initiated from end level dialog
    bool _iapFailed;                             // pbb buy failed, show the dialog

    Item.Type _buyingPowerup;                    // which power up we're buying

    bool _tutorialSpawnedCustomer;               // make sure the stupid customer generator doesn't spawn stupid customers!

    private void Awake()
    {
        gameState = PersistentObjects.gameState;
        soundManager = PersistentObjects.soundManager;

        _throwableFreelist = ArrayList.Repeat(null, 16);
        _allThrowables = new Hashtable();

        _pickupFreelist = ArrayList.Repeat(null, 16);
        _allPickups = new Hashtable();

        _scoreFreelist = ArrayList.Repeat(null, 16);
        _allScores = new Hashtable();

        levelEndDoors.onFinishedOpening += doorsFinishedOpening;
        levelEndDoors.onScreenBlack += doorsScreenBlack;
        levelEndDoors.onDoorsGone += doorsGone;

        levelText.onFinished += levelTextFinished;
        memoryMatchText.onBegan += memoryMatchTextBegan;
        memoryMatchText.onFinished += memoryMatchTextFinished;

        Vector3 screenOrigin = cam2D.ViewportToWorldPoint(new Vector3(0, 0, 0));
        _screenLeft = screenOrigin.x;
        _screenBottom = screenOrigin.y;
        Vector3 screenSize = cam2D.ViewportToWorldPoint(new Vector3(1, 1, 0));
        _screenWidth = screenSize.x - screenOrigin.x;
        _screenHeight = screenSize.y - screenOrigin.y;
    }

	private void Start()
    {
        gameCounters.init(this);

        if (gameState.levelToLoad == 0)
        {
            gameState.levelToLoad = 5;
        }

        if (gameState.levelToLoad != -1 && gameState.shouldShowTut(TutorialManager.WhichTutorial.Game))
        {
            gameState.levelToLoad = 1;
            clerkDisplay.SetSprite(Clerk.Descs[0].spriteName);

            setupLevel(0);
            beginLevel();
        }
        else
        {
            clerkDisplay.SetSprite(Clerk.Descs[gameState.currentClerk()].spriteName);
            setupLevel(gameState.levelToLoad);
            beginLevel();
        }
	}
	
	private void Update()
    {
        if (_paused)
        {
            return;
        }

        if (_wrongItemDelay > 0.0f)
        {
            _wrongItemDelay -= Time.deltaTime;

            if (_wrongItemDelay <= 0.0f)
            {
                itemWheel.gameObject.SetActive(true);
            }
        }

        if (_slowpokeTimer > 0.0f)
        {
            _slowpokeTimer -= Time.deltaTime;
            if (_slowpokeTimer <= 0.0f)
            {
                gameCounters.turnItemOff(Item.Type.Slowpoke);
            }
        }

        if (_pbbCooldown > 0.0f)
        {
            _pbbCooldown -= Time.deltaTime;
            if (_pbbCooldown <= 0.0f)
            {
                itemWheel.updatePBB(true);
            }
            else
            {
                itemWheel.updatePBBCooldown(_pbbCooldown);
            }
        }

        if (gameMode == GameMode.DoubleTrouble && _bossMatchTime > 0.0f)
        {
            _bossMatchTime -= Time.deltaTime;
            if (_bossMatchTime <= 0.0f)
            {
                if (_customersServed >= _bossCustomersServed)
                {
                    endLevel();
                }
                else
                {
                    gameOver();
                }
            }
            else
            {
                gameCounters.updateTimeCounter(_bossMatchTime);

                if (_bossThrowTimer > 0.0f)
                {
                    _bossThrowTimer -= Time.deltaTime;

                    if (_bossThrowTimer <= 0.0f)
                    {
                        _bossThrowTimer = _bossThrowRate;

                        int? chosenLine = customerManager.selectRandomLine();
                        if (chosenLine != null)
                        {
                            _bossCurrentLine = chosenLine.Value;
                            Desirable.Type color = customerManager.getDesired(chosenLine.Value);
                            throwItem(color, false);
                        }
                    }
                }   
            }
        }

        doCustomerSpawning();
	}

    private void doCustomerSpawning()
    {
        if (infiniteCustomers())
        {
            _customersLeftToSpawn = 1000;
        }

        if (!customerManager.takeabreakActive)
        {
            // timing for spawner goes slower when slowpoke is in effect, just slow down the whole thing
            // any olther effects would just be duplication of effort
            if (_slowpokeTimer > 0)
            {
                _customerTime += Time.deltaTime / 2.0f;
            }
            else
            {
                _customerTime += Time.deltaTime;
            }
        }

        // it's a special tutorial
        if (gameMode == GameMode.Tutorial && _tutorialSpawnedCustomer == false)
        {
            _tutorialSpawnedCustomer = true;
            customerManager.spawnCustomer(2, new Desirable.Type[] { Desirable.Type.Game }, true);
        }
    }

    int randomRange(int lo, int hi)
    {
        return _randomizer.Next(lo, hi);
    }

    float randomRange(float lo, float hi)
    {
        int range = _randomizer.Next(0, int.MaxValue);
        return (float)range / (float)int.MaxValue;
    }

    GeneratorState genPickState(GeneratorState lastState)
    {
        GeneratorState gen = GeneratorState.Random;
        if (_customerStatesEnabled > 1 && _customersLeftToSpawn > 1)
        {
            float[] stateChance = StateChances[_customerStatesEnabled-1];

            do
            {
                float chance = randomRange(0.0f, 1.0f);
                for (int i = 0; i < stateChance.Length; ++i)
                {
                    if (chance < stateChance[i])
                    {
                        gen = (GeneratorState)i;
                        break;
                    }
                }
            }
            while (gen == lastState);
        }
        return gen;
    }

    static Desirable.Type[] DesirablesAvailable = { Desirable.Type.Video, Desirable.Type.Game, Desirable.Type.CDB, Desirable.Type.Popcorn, Desirable.Type.Soda };
    Desirable.Type[] randomDesirables(int num)
    {
        Desirable.Type[] desires = new Desirable.Type[randomRange(1, num + 1)];

        for (int i = 0; i < desires.Length; ++i)
        {
            desires[i] = DesirablesAvailable[randomRange(0, itemsUsable)];
        }

        return desires;
    }

    int genNumRandom()
    {
        return Mathf.Min(randomRange(2, 9), _customersLeftToSpawn);
    }
    int genNumDoubles()
    {
        return Mathf.Min(randomRange(1, 5), _customersLeftToSpawn / 2);
    }
    int genNumTriples()
    {
        return Mathf.Min(randomRange(1, 4), _customersLeftToSpawn / 3);
    }
    int genNumQuads()
    {
        return Mathf.Min(randomRange(1, 3), _customersLeftToSpawn / 4);
    }
    int genNumZigs()
    {
        return Mathf.Min(randomRange(1, MaxZigLength), _customersLeftToSpawn);
    }

    int genNextRandomLine(int lastLine)
    {
        int nextLine = randomRange(0, 4);
        while (nextLine == lastLine)
        {
            nextLine = randomRange(0, 4);
        }
        return nextLine;
    }

    IEnumerator customerGenCoro()
    {
        GeneratorState lastState = GeneratorState.MAX;
        while (_customersLeftToSpawn > 0)
        {
            // block until we get to the next spawntime
            while (_customerTime < _nextCustomerSpawnTime)
            {
                yield return null;
            }

            lastState = genPickState(lastState);

            switch (lastState)
            {
                case GeneratorState.Random:
                    {
                        int num = genNumRandom();
                        int line = randomRange(0, 4);
                        for (int i = 0; i < num; ++i)
                        {
                            customerManager.spawnCustomer(line, randomDesirables(itemsPerCustomer), false);

                            line = genNextRandomLine(line);
                            _nextCustomerSpawnTime += _timeBetweenCustomers;
                            _customersLeftToSpawn--;

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }
                        }
                    }
                    break;

                case GeneratorState.Doubles:
                    {
                        int doubles = genNumDoubles();
                        for (int i = 0; i < doubles; ++i)
                        {
                            int line = randomRange(0, 3);
                            customerManager.spawnCustomer(line, randomDesirables(itemsPerCustomer), false);
                            _nextCustomerSpawnTime += CustomerTimeDelta;
                            _customersLeftToSpawn--;

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }

                            customerManager.spawnCustomer(line + 1, randomDesirables(itemsPerCustomer), false);
                            _nextCustomerSpawnTime += 1.2f*_timeBetweenCustomers;
                            _customersLeftToSpawn--;

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }
                        }
                    }
                    break;

                case GeneratorState.Triples:
                    {
                        int triples = genNumTriples();
                        for (int i = 0; i < triples; ++i)
                        {
                            int line = randomRange(0, 2);
                            customerManager.spawnCustomer(line, randomDesirables(Mathf.Min(3, itemsPerCustomer)), false);
                            _nextCustomerSpawnTime += CustomerTimeDelta;
                            _customersLeftToSpawn--;

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }

                            customerManager.spawnCustomer(line + 1, randomDesirables(Mathf.Min(3, itemsPerCustomer)), false);
                            _nextCustomerSpawnTime += CustomerTimeDelta;
                            _customersLeftToSpawn--;

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }

                            customerManager.spawnCustomer(line + 2, randomDesirables(Mathf.Min(3, itemsPerCustomer)), false);
                            _nextCustomerSpawnTime += 1.7f*_timeBetweenCustomers;
                            _customersLeftToSpawn--;

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }
                        }
                    }
                    break;

                case GeneratorState.Quads:
                    {
                        int quads = genNumQuads();
                        for (int i = 0; i < quads; ++i)
                        {
                            customerManager.spawnCustomer(0, randomDesirables(Mathf.Min(2, itemsPerCustomer)), false);
                            _nextCustomerSpawnTime += CustomerTimeDelta;
                            _customersLeftToSpawn--;

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }

                            customerManager.spawnCustomer(1, randomDesirables(Mathf.Min(2, itemsPerCustomer)), false);
                            _nextCustomerSpawnTime += CustomerTimeDelta;
                            _customersLeftToSpawn--;

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }

                            customerManager.spawnCustomer(2, randomDesirables(Mathf.Min(2, itemsPerCustomer)), false);
                            _nextCustomerSpawnTime += CustomerTimeDelta;
                            _customersLeftToSpawn--;

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }

                            customerManager.spawnCustomer(3, randomDesirables(Mathf.Min(2, itemsPerCustomer)), false);
                            _nextCustomerSpawnTime += 2.2f*_timeBetweenCustomers;
                            _customersLeftToSpawn--;

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }
                        }
                    }
                    break;

                case GeneratorState.Zigzag:
                    {
                        int zigs = genNumZigs();
                        float zigDelta = _timeBetweenCustomers / 4.0f;
                        int line = randomRange(0, 4);
                        bool dir = randomRange(0, 2) == 1 ? true : false;
                        for (int i = 0; i < zigs; ++i)
                        {
                            customerManager.spawnCustomer(line, randomDesirables(1), false);
                            _nextCustomerSpawnTime += zigDelta;
                            _customersLeftToSpawn--;

                            if (dir)
                            {
                                if (line == 3)
                                {
                                    dir = false;
                                    line = 2;
                                }
                                else
                                {
                                    line++;
                                }
                            }
                            else
                            {
                                if (line == 0)
                                {
                                    dir = true;
                                    line = 1;
                                }
                                else
                                {
                                    line--;
                                }
                            }

                            while (_customerTime < _nextCustomerSpawnTime)
                            {
                                yield return null;
                            }
                        }
                        _nextCustomerSpawnTime += (1.0f + 2.0f * (zigs/((float)MaxZigLength)))*_timeBetweenCustomers;
                    }
                    break;
            }
        }
    }

    public void throwItem(Desirable.Type item, bool thrownByPlayer)
    {
        if (gameMode == GameMode.Endless)
        {
            soundManager.PlaySound(soundManager.retroWooshSound);
        }
        else
        {
            soundManager.PlaySound(soundManager.wooshSound);
        }

        int line = thrownByPlayer ? customerManager.currentLine : _bossCurrentLine;
        Vector3 dest;

        if (gameMode == GameMode.MemoryMatch)
        {
            dest = customerManager.throwDestMM(ThrowDelay, line, item);
        }
        else
        {
            dest = customerManager.throwDest(ThrowDelay, line);
        }

        spawnThrowable(item, dest, line, thrownByPlayer);

        if (thrownByPlayer)
        {
            _scoreItemsThrown++;
        }
    }

    public void throwableFinished(Throwable t, int line, Desirable.Type type, bool thrownByPlayer)
    {
        bool happyCust;
        Vector3 sourcePos = new Vector3(0, 0, 0);
        if (gameMode == GameMode.MemoryMatch)
        {
            happyCust = customerManager.giveItemMM(line, type);
        }
        else
        {
            happyCust = customerManager.giveItem(line, type, thrownByPlayer, ref sourcePos);
        }

        if (thrownByPlayer)
        {
            if (happyCust)
            {
                soundManager.PlaySound(soundManager.throwCorrectSound);

                _scoreItemsRight++;
                if (gameMode == GameMode.Endless)
                {
                    float timeSinceLastScore = Time.time - _scoreLastThrowTime;
                    if (timeSinceLastScore <= EndlessScoreComboTime)
                    {
                        _scoreMultiplier = Mathf.Clamp(_scoreMultiplier + 1, 1, 8);
                    }
                    else
                    {
                        _scoreMultiplier = 1;
                    }

                    int scoreQuantity = _scoreMultiplier * EndlessScoreBase;
                    spawnScore(sourcePos, scoreQuantity);
                    _scoreRetro += scoreQuantity;

                    _scoreLastThrowTime = Time.time;
                    gameCounters.updateServedCounters();
                }
            }
            else
            {
                wrongItem();
            }
        }

        despawnThrowable(t);
    }

    public void happyCustomer(Customer cust, bool thrownByPlayer)
    {
        if (!infiniteCustomers())
        {
            _customersThisLevel--;
        }

        serveCustomer(thrownByPlayer);

        if (!cust.wasPBB)
        {
            maybeSpawnPickup(cust.sprite.transform.position);
        }

        if (_customersThisLevel == 0 && _allPickups.Count == 0)
        {
            endLevel();
        }

        if (gameMode == GameMode.Endless)
        {
            _endlessCustomersToNext--;
            if (_endlessCustomersToNext <= 0)
            {
                _endlessLevel++;
                _endlessCustomersToNext = EndlessCustomersToNext;

                // skill check here
                if (_endlessLevel <= GameState.NumLevels)
                {
                    updateLevelVariables(_endlessLevel);
                    itemWheel.updateUsable();
                }
            }
        }
    }

    void serveCustomer(bool thrownByPlayer)
    {
        if (thrownByPlayer)
        {
            _customersServed++;
        }
        else
        {
            _bossCustomersServed++;
        }
        gameCounters.updateServedCounters();
    }

    public void angryCustomer()
    {
        if (!infiniteLives())
        {
            soundManager.PlaySound(soundManager.loseLifeSound);
            bumpAngryCounter();
        }

        // don't do shmaude, game over
        if (_numAngry == 3)
        {
            return;
        }

        if (!infiniteCustomers())
        {
            _customersThisLevel--;
            gameCounters.updateServedCounters();

            if (_customersThisLevel == 0 && _allPickups.Count == 0)
            {
                endLevel();
            }
        }

        if (gameMode == GameMode.CookieBash)
        {
            if (_cookiesCollected < CookieBashAngryTakeAmount)
            {
                _cookiesCollected = 0;
            }
            else
            {
                _cookiesCollected = _cookiesCollected - CookieBashAngryTakeAmount;
            }
            gameCounters.updateCookieCounter();
        }
    }

    public void pause(bool paused)
    {
        _paused = paused;
        colorWheel.paused = _paused;
        itemWheel.paused = _paused;
    }

    // update the UI, since an object and a sprite "lie" on the same actual space, but the sprite is y-sorted
    public void updateRepresentative(Transform phantom, Transform sprite, float screenZ, float scaleFactor = 1)
    {
        Vector3 viewCoords = cam3D.WorldToViewportPoint(phantom.position);
        sprite.localPosition = new Vector3(_screenLeft + viewCoords.x * _screenWidth,
            _screenBottom + viewCoords.y * _screenHeight,
            screenZ);

        Vector3 scaleViewCoords = cam3D.WorldToViewportPoint(new Vector3(phantom.position.x, phantom.position.y+scaleFactor, phantom.position.z));
        float scaleMask = scaleViewCoords.y - viewCoords.y;
        sprite.localScale = MaxScale * new Vector3(scaleMask, scaleMask, scaleMask);
    }

    public void finishTut(TutorialManager.WhichTutorial tut)
    {
        gameState.sawTut(tut);

        switch (tut)
        {
            case TutorialManager.WhichTutorial.Game:
                teardownLevel();
                Start();
                break;

            case TutorialManager.WhichTutorial.MultiItems:
            case TutorialManager.WhichTutorial.CookieBash:
            case TutorialManager.WhichTutorial.RushHour:
            case TutorialManager.WhichTutorial.MemoryMatch:
            case TutorialManager.WhichTutorial.DoubleTrouble:
                modalizer.enableColliderOnly();
                levelText.showUp(level, gameMode);
                break;

            case TutorialManager.WhichTutorial.Speedy:
            case TutorialManager.WhichTutorial.Halfoff:
            case TutorialManager.WhichTutorial.Slowpoke:
            case TutorialManager.WhichTutorial.Takeabreak:
            case TutorialManager.WhichTutorial.Coins:
                pause(false);
                break;

            case TutorialManager.WhichTutorial.PBBlaster:
                if (!gameState.haveTriedPBBlaster())
                {
                    _pbbCooldown = 0.0f;
                    itemWheel.updatePBB(true);
                }
                pause(false);
                break;

            default:
                throw new UnityException("add a case");
        }
    }

    public void PauseGame()
    {
        if (!_paused)
        {
            pause(true);
            modalizer.enable();

            PersistentObjects.adManager.showFullscreen (() => {
                pauseScreen.SetActive(true);
            });
        }
    }

    public void ResumeGame()
    {
        if (_paused)
        {
            pause(false);
            modalizer.disable();
            pauseScreen.SetActive(false);
        }
    }

    public void RestartLevelFromPause()
    {
        confirmText.text = "Restart level?";
        confirmText.Commit();
        confirmDialog.SetActive (true);
        pauseScreen.SetActive(false);
        _confirmingQuit = false;
    }

    public void ToLobbyFromPause()
    {
        confirmText.text = "Quit game?";
        confirmText.Commit();
        confirmDialog.SetActive(true);
        pauseScreen.SetActive(false);
        _confirmingQuit = true;
    }

    public void ToLobbyFromTally()
    {
        commonToLobby();
    }

    public void ConfirmCancel()
    {
        confirmDialog.SetActive(false);
        pauseScreen.SetActive(true);
    }

    public void ConfirmOK()
    {
        if (_confirmingQuit)
        {
            commonToLobby();
        }
        else
        {
            confirmDialog.SetActive(false);
            teardownLevel();
            setupLevel(level);
            beginLevel();
        }
    }

    void commonToLobby()
    {
        soundManager.FadeOutMusic(0.1f);

        gameState.cameFromGame = (level != -1);
        gameState.lastPlayedLevel = level == -1 ? 1 : level;

        NotificationCenter.Post(NotificationType.LoadLevel, "Lobby");
    }

    public void UseSpeedy()
    {
        commonUsePowerup(Item.Type.Speedy);
    }

    public void UseHalfOff()
    {
        commonUsePowerup(Item.Type.Halfoff);
    }

    public void UseSlowpoke()
    {
        commonUsePowerup(Item.Type.Slowpoke);
    }

    public void UseTakeabreak()
    {
        commonUsePowerup(Item.Type.Takeabreak);
    }

    public void UsePBBlaster()
    {
        commonUsePowerup(Item.Type.PBBlaster);
    }

    void commonUsePowerup(Item.Type type)
    {
        if (_paused)
        {
            return;
        }

        if (showPowerupTut(type))
        {
            return;
        }

        if (gameState.canUseItem((int) type))
        {
            switch (type)
            {
                case Item.Type.Speedy:
                    gameState.useItem((int)type);
                    soundManager.PlaySound(soundManager.speedySound);
                    customerManager.speedyPowerup();
                    break;

                case Item.Type.Halfoff:
                    // special case, can't use an item in a gamemode where multiple items on one customer can occur
                    if (gameMode == GameMode.MemoryMatch)
                    {
                        return;
                    }

                    if (!customerManager.halfoffActive)
                    {
                        gameState.useItem((int)type);
                        soundManager.PlaySound(soundManager.halfoffSound);
                        customerManager.halfoffPowerup();
                    }
                    break;

                case Item.Type.Slowpoke:
                    // special case, can't use an item in a gamemode where multiple items on one customer can occur
                    if (gameMode == GameMode.MemoryMatch)
                    {
                        return;
                    }

                    if (_slowpokeTimer <= 0.0f)
                    {
                        gameState.useItem((int)type);
                        soundManager.PlaySound(soundManager.slowpokeSound);
                        _slowpokeTimer = SlowpokeTime;
                        gameCounters.turnItemOn(Item.Type.Slowpoke);
                    }
                    break;

                case Item.Type.Takeabreak:
                    // special case, can't use an item in a gamemode where multiple items on one customer can occur
                    if (gameMode == GameMode.MemoryMatch)
                    {
                        return;
                    }

                    if (!customerManager.takeabreakActive)
                    {
                        soundManager.PlaySound(soundManager.takeabreakSound);
                        gameState.useItem((int)type);
                        customerManager.takeabreakPowerup();
                    }
                    break;

                case Item.Type.PBBlaster:
                    if (_pbbCooldown <= 0.0f)
                    {
                        usePBBlaster();
                    }
                    break;

                default:
                    throw new UnityException("add a case");
            }
        }
        else
        {
            if ((int) type == 0)
            {
                if (!gameState.haveTriedPBBlaster())
                {
                    gameState.tryPBBlaster();
                    usePBBlaster();
                }
                else
                {
                    showPBBIAP();
                }
            }
            else
            {
                showPowerupDialog(type);
            }
        }
    }

    void usePBBlaster()
    {
        soundManager.PlaySound(soundManager.takeabreakSound);
        _pbbCooldown = PBBCooldownLength;
        itemWheel.updatePBB(false);
        itemWheel.updatePBBCooldown(_pbbCooldown);
        customerManager.pbBlasterPowerup();
    }

    bool showPowerupTut(Item.Type type)
    {
        if (gameMode == GameMode.Endless)
        {
            return false;
        }

        switch (type)
        {
            case Item.Type.Speedy: 
                return commonShowIngameTut(TutorialManager.WhichTutorial.Speedy);

            case Item.Type.Halfoff:
                return commonShowIngameTut(TutorialManager.WhichTutorial.Halfoff);

            case Item.Type.Slowpoke:
                return commonShowIngameTut(TutorialManager.WhichTutorial.Slowpoke);

            case Item.Type.Takeabreak:
                return commonShowIngameTut(TutorialManager.WhichTutorial.Takeabreak);

            case Item.Type.PBBlaster:
                return commonShowIngameTut(TutorialManager.WhichTutorial.PBBlaster);

            default:
                throw new UnityException("add a case");
        }
    }

    bool showPickupTut(Pickup.Type type)
    {
        if (gameMode == GameMode.Endless)
        {
            return false;
        }

        switch (type)
        {
            case Pickup.Type.Speedy:
                return commonShowIngameTut(TutorialManager.WhichTutorial.Speedy);

            case Pickup.Type.Halfoff:
                return commonShowIngameTut(TutorialManager.WhichTutorial.Halfoff);

            case Pickup.Type.Slowpoke:
                return commonShowIngameTut(TutorialManager.WhichTutorial.Slowpoke);

            case Pickup.Type.Takeabreak:
                return commonShowIngameTut(TutorialManager.WhichTutorial.Takeabreak);

            case Pickup.Type.Coins:
                return commonShowIngameTut(TutorialManager.WhichTutorial.Coins);

            default:
                return false;
        }
    }

    bool commonShowIngameTut(TutorialManager.WhichTutorial tut)
    {
        if (gameMode == GameMode.Endless)
        {
            return false;
        }

        if (gameState.shouldShowTut(tut))
        {
            pause(true);
            tutorialManager.startTut(tut);
            return true;
        }

        return false;
    }

    Throwable spawnThrowable(Desirable.Type item, Vector3 dest, int line, bool thrownByPlayer)
    {
        Throwable ret;
        if (_throwableFreelistIdx > 0)
        {
            --_throwableFreelistIdx;
            ret = (Throwable) _throwableFreelist[_throwableFreelistIdx];
        }
        else
        {
            tk2dSprite sprite = ((GameObject)Instantiate(ThrowableSpritePrefab)).GetComponent<tk2dSprite>();
            sprite.transform.parent = throwableSpriteLayer.transform;
            ret = ((GameObject)Instantiate(ThrowablePhantomPrefab)).GetComponent<Throwable>();
            ret.sprite = sprite;
            ret.transform.parent = throwablePhantomLayer.transform;
        }
        ret.sprite.gameObject.SetActive(true);
        ret.gameObject.SetActive(true);
        Vector3 itemSource = thrownByPlayer ? throwableSource.position : bossThrowableSource.position;
        ret.init(this, line, item, itemSource, dest, thrownByPlayer);
        _allThrowables[ret] = true;
        return ret;
    }

    void despawnThrowable(Throwable t)
    {
        _allThrowables.Remove(t);
        cleanupThrowable(t);
    }

    void clearThrowables()
    {
        foreach (DictionaryEntry entry in _allThrowables)
        {
            cleanupThrowable((Throwable)entry.Key);
        }
        _allThrowables.Clear();
    }

    void cleanupThrowable(Throwable t)
    {
        t.sprite.gameObject.SetActive(false);
        t.gameObject.SetActive(false);
        if (_throwableFreelistIdx >= _throwableFreelist.Count)
        {
            for (int i = 0; i < 10; ++i)
            {
                _throwableFreelist.Add(null);
            }
        }
        _throwableFreelist[_throwableFreelistIdx] = t;
        ++_throwableFreelistIdx;
    }

    void wrongItem()
    {
        soundManager.PlaySound(soundManager.throwWrongSound);

#if UNITY_IOS
        Handheld.Vibrate();
#elif UNITY_ANDROID
        Handheld.Vibrate();
#endif
        itemWheel.gameObject.SetActive(false);
        _wrongItemDelay = 1.0f;

        // special rule for memory match mode, every wrong click means you're out
        if (gameMode == GameMode.MemoryMatch)
        {
            bumpAngryCounter();
        }
    }

    void bumpAngryCounter()
    {
        _numAngry++;
        gameCounters.updateLives(_numAngry);

        if (_numAngry == 3)
        {
            gameOver();
        }
    }

    public void maybeSpawnPickup(Vector3 sourcePos)
    {
        if (gameMode == GameMode.Tutorial)
        {
            return;
        }

        if (gameMode == GameMode.CookieBash)
        {
            Pickup p = commonSpawnPickup(sourcePos);
            p.init(this, Pickup.Type.CDB);
        }
        else
        {
            float chance = UnityEngine.Random.Range(0.0f, 1.0f);
            if (chance < _itemPickupSpawnChance)
            {
                Pickup p = commonSpawnPickup(sourcePos);
                Pickup.Type pickupType = (Pickup.Type)UnityEngine.Random.Range(0, 4);
                p.init(this, pickupType);
            }
            else if (chance < _coinPickupSpawnChance)
            {
                spawnCoinPickup(sourcePos);
            }
        }
    }

    public void spawnCoinPickup(Vector3 sourcePos)
    {
        Pickup p = commonSpawnPickup(sourcePos);
        p.init(this, Pickup.Type.Coins);
        showPickupTut(Pickup.Type.Coins);
    }

    Pickup commonSpawnPickup(Vector3 sourcePos)
    {
        Pickup p;
        if (_pickupFreelistIdx > 0)
        {
            --_pickupFreelistIdx;
            p = (Pickup)_pickupFreelist[_pickupFreelistIdx];
        }
        else
        {
            p = ((GameObject)Instantiate(PickupPrefab)).GetComponent<Pickup>();
            p.transform.parent = pickupSpriteLayer.transform;
            p.transform.localPosition = new Vector3(0, 0, 0);
        }
        p.gameObject.SetActive(true);
        _allPickups[p] = true;

        Vector3 pos = p.transform.position;
        pos.x = sourcePos.x;
        pos.y = sourcePos.y + 2.0f;
        p.transform.position = pos;
        return p;
    }

    public void despawnPickup(Pickup p)
    {
        _allPickups.Remove(p);
        cleanupPickup(p);
        if (!infiniteCustomers() && _customersThisLevel == 0 && _allPickups.Count == 0)
        {
            endLevel();
        }
    }

    public void collectCoinPickup(Pickup p, int amount)
    {
        soundManager.PlaySound(soundManager.pickupCoinSound);
        gameState.giveCoins(amount);

        despawnPickup(p);
    }

    public void collectItemPickup(Pickup p, Item.Type type)
    {
        soundManager.PlaySound(soundManager.pickupPowerupSound);

        if (gameState.canGiveItem((int) type))
        {
            gameState.giveItem((int)type);
        }

        showPowerupTut(type);

        despawnPickup(p);
    }

    public void collectCookiePickup(Pickup p)
    {
        soundManager.PlaySound(soundManager.pickupPowerupSound);
        despawnPickup(p);
        _cookiesCollected++;
        gameCounters.updateCookieCounter();

        if (_cookiesCollected >= _cookieTarget)
        {
            endLevel();
        }
    }

    void clearPickups()
    {
        foreach (DictionaryEntry entry in _allPickups)
        {
            cleanupPickup((Pickup)entry.Key);
        }
        _allPickups.Clear();
    }

    void cleanupPickup(Pickup p)
    {
        p.gameObject.SetActive(false);
        if (_pickupFreelistIdx >= _pickupFreelist.Count)
        {
            for (int i = 0; i < 10; ++i)
            {
                _pickupFreelist.Add(null);
            }
        }
        _pickupFreelist[_pickupFreelistIdx] = p;
        ++_pickupFreelistIdx;
    }

    public void spawnScore(Vector3 sourcePos, int quantity)
    {
        if (gameMode != GameMode.Endless)
        {
            return;
        }

        ScoreNumber s;
        if (_scoreFreelistIdx > 0)
        {
            --_scoreFreelistIdx;
            s = (ScoreNumber)_scoreFreelist[_scoreFreelistIdx];
        }
        else
        {
            s = ((GameObject)Instantiate(ScorePrefab)).GetComponent<ScoreNumber>();
            s.transform.parent = scoreSpriteLayer.transform;
            s.transform.localPosition = new Vector3(0, 0, 0);
        }
        s.gameObject.SetActive(true);
        _allScores[s] = true;

        Vector3 pos = s.transform.position;
        pos.x = sourcePos.x;
        pos.y = sourcePos.y + 2.0f;
        s.transform.position = pos;
        s.init(this, quantity);
    }

    public void despawnScore(ScoreNumber s)
    {
        _allScores.Remove(s);
        cleanupScore(s);
    }

    void clearScores()
    {
        foreach (DictionaryEntry entry in _allScores)
        {
            cleanupScore((ScoreNumber)entry.Key);
        }
        _allScores.Clear();
    }

    void cleanupScore(ScoreNumber s)
    {
        s.gameObject.SetActive(false);
        if (_scoreFreelistIdx >= _scoreFreelist.Count)
        {
            for (int i = 0; i < 10; ++i)
            {
                _scoreFreelist.Add(null);
            }
        }
        _scoreFreelist[_scoreFreelistIdx] = s;
        ++_scoreFreelistIdx;
    }

    private void showPBBIAP()
    {
        pause(true);
        modalizer.enable();

        _pbbIAPGameOver = false;
        _pbbIAPLevelEnd = false;
        pbbIAPDialog.SetActive(true);
        _iapFailed = false;
    }

    private void BuyPBB()
    {
        PersistentObjects.iapManager.buyItem(Item.Type.PBBlaster, delegate(PurchaseState state)
        {
            switch (state)
            {
                case PurchaseState.Bought:
                    soundManager.PlaySound(soundManager.registerSound);
                    gameState.giveItem(0);
                    itemWheel.updatePBB(_pbbCooldown <= 0.0f);
                    if (_pbbIAPGameOver)
                    {
                        gameOverPBBButton.SetActive(false);
                    }
                    else if (_pbbIAPLevelEnd)
                    {
                        levelEndPBBButton.SetActive(false);
                    }
                    break;

                case PurchaseState.Canceled:
                    break;

                case PurchaseState.Failed:
                    _iapFailed = true;
                    break;
            }

            CancelPBB();
        });
    }

    private void CancelPBB()
    {
        pbbIAPDialog.SetActive(false);
        if (_iapFailed)
        {
            pbbIAPFailure.SetActive(true);
        }
        else
        {
            modalizer.disable();
            if (!_pbbIAPGameOver && !_pbbIAPLevelEnd)
            {
                pause(false);
            }
        }
    }

    private void GameoverBuyPBB()
    {
        modalizer.enable();
        _pbbIAPGameOver = true;
        _pbbIAPLevelEnd = false;
        pbbIAPDialog.SetActive(true);
        _iapFailed = false;
    }

    private void LevelEndBuyPBB()
    {
        modalizer.enable();
        _pbbIAPGameOver = false;
        _pbbIAPLevelEnd = true;
        pbbIAPDialog.SetActive(true);
        _iapFailed = false;
    }

    private void ClosePBBFailure()
    {
        pbbIAPFailure.SetActive(false);
        modalizer.disable();
        if (!_pbbIAPGameOver && !_pbbIAPLevelEnd)
        {
            pause(false);
        }
    }

    private void showPowerupDialog(Item.Type type)
    {
        Item itemDesc = Item.Descs[(int)type];
        int price = itemDesc.price * PowerupBuyPriceMultiplier;

        if (price <= gameState.numCoins())
        {
            _buyingPowerup = type;
            pause(true);
            modalizer.enable();

            powerupDialogTitle.text = itemDesc.name;
            powerupDialogPrice.text = price.ToString();
            powerupDialogTitle.Commit();
            powerupDialogPrice.Commit();
            powerupDialog.SetActive(true);
        }
    }

    private void BuyPowerup()
    {
        int price = Item.Descs[(int)_buyingPowerup].price * PowerupBuyPriceMultiplier;
        gameState.useCoins(price);
        gameState.giveItem((int)_buyingPowerup);

        CancelPowerup();
    }

    private void CancelPowerup()
    {
        powerupDialog.SetActive(false);
        modalizer.disable();
        pause(false);
    }

    public void setupLevel(int level)
    {
        this.level = level;
        gameMode = GameMode.get(level);

        _randomSeed = (int)DateTime.Now.Ticks;
        if (level >= 1 && gameState.playedLevelBefore(level, _randomSeed))
        {
            _randomSeed = gameState.levelSeed(level);
        }
        _randomizer = new System.Random(_randomSeed);

        playLevelMusic();

        updateLevelVariables(level == -1 ? EndlessLevelStart : level);
        initializeStateVars();
        calculateDropChances();
        initializeUI();
    }

    public void beginLevel()
    {
        pause(true);

        if (gameMode == GameMode.Tutorial)
        {
            tutorialManager.startTut(TutorialManager.WhichTutorial.Game);
        }
        else if (level == 3 && gameState.shouldShowTut(TutorialManager.WhichTutorial.MultiItems))
        {
            tutorialManager.startTut(TutorialManager.WhichTutorial.MultiItems);
        }
        else if (gameMode == GameMode.MemoryMatch && gameState.shouldShowTut(TutorialManager.WhichTutorial.MemoryMatch))
        {
            tutorialManager.startTut(TutorialManager.WhichTutorial.MemoryMatch);
        }
        else if (gameMode == GameMode.CookieBash && gameState.shouldShowTut(TutorialManager.WhichTutorial.CookieBash))
        {
            tutorialManager.startTut(TutorialManager.WhichTutorial.CookieBash);
        }
        else if (gameMode == GameMode.RushHour && gameState.shouldShowTut(TutorialManager.WhichTutorial.RushHour))
        {
            tutorialManager.startTut(TutorialManager.WhichTutorial.RushHour);
        }
        else if (gameMode == GameMode.DoubleTrouble && gameState.shouldShowTut(TutorialManager.WhichTutorial.DoubleTrouble))
        {
            tutorialManager.startTut(TutorialManager.WhichTutorial.DoubleTrouble);
        }
        else
        {
            modalizer.enableColliderOnly();
            levelText.showUp(level, gameMode);
        }
    }

    private void levelTextFinished()
    {
        if (gameMode == GameMode.MemoryMatch)
        {
            memoryMatchText.showUp(MemoryMatchMemorizeTime);
        }
        else
        {
            modalizer.disableColliderOnly();
            pause(false);
            _levelStartTime = Time.time;

            StartCoroutine("customerGenCoro");
        }
    }

    private void memoryMatchTextBegan()
    {
        customerManager.showAllThoughtBubbles(true);
    }

    private void memoryMatchTextFinished()
    {
        customerManager.showAllThoughtBubbles(false);
        modalizer.disableColliderOnly();
        pause(false);
        _levelStartTime = Time.time;
    }

    private void playLevelMusic()
    {
        if (gameMode == GameMode.DoubleTrouble)
        {
            soundManager.PlayMusic(soundManager.bossMusic);
        }
        else if (gameMode == GameMode.Endless)
        {
            soundManager.PlayMusic(soundManager.retroGameMusic);
        }
        else
        {
            soundManager.PlayMusic(soundManager.gameMusic);
        }
    }

    private void updateLevelVariables(int level)
    {
        if (level <= 1)
        {
            itemsUsable = 1;
        }
        else if (level <= 8)
        {
            itemsUsable = 2;
        }
        else if (level <= 15)
        {
            itemsUsable = 3;
        }
        else if (level <= 22)
        {
            itemsUsable = 4;
        }
        else
        {
            itemsUsable = 5;
        }

        if (level <= 2)
        {
            itemsPerCustomer = 1;
        }
        else if (level <= 18)
        {
            itemsPerCustomer = 2;
        }
        else if (level <= 25)
        {
            itemsPerCustomer = 3;
        }
        else
        {
            itemsPerCustomer = 4;
        }

        if (gameMode == GameMode.RushHour)
        {
            itemsPerCustomer = 1;
        }

        customerSpeed = 1.0f/12.0f;

        if (gameMode == GameMode.RushHour)
        {
            customerSpeed *= RushHourCustomerSpeedScale;
        }

        if (level <= 5)
        {
            _timeBetweenCustomers = 3.5f;
        }
        else if (level <= 15)
        {
            _timeBetweenCustomers = 3.45f;
        }
        else if (level <= 25)
        {
            _timeBetweenCustomers = 3.4f;
        }
        else if (level <= 35)
        {
            _timeBetweenCustomers = 3.35f;
        }
        else if (level <= 45)
        {
            _timeBetweenCustomers = 3.3f;
        }
        else if (level <= 55)
        {
            _timeBetweenCustomers = 3.25f;
        }
        else if (level <= 65)
        {
            _timeBetweenCustomers = 3.2f;
        }
        else if (level <= 75)
        {
            _timeBetweenCustomers = 3.15f;
        }
        else if (level <= 85)
        {
            _timeBetweenCustomers = 3.1f;
        }
        else if (level <= 95)
        {
            _timeBetweenCustomers = 3.05f;
        }
        else
        {
            _timeBetweenCustomers = 3.0f;
        }

        if (level <= 7)
        {
            _customerStatesEnabled = 1;
        }
        else if (level <= 14)
        {
            _customerStatesEnabled = 2;
        }
        else if (level <= 21)
        {
            _customerStatesEnabled = 3;
        }
        else if (level <= 26)
        {
            _customerStatesEnabled = 4;
        }
        else
        {
            _customerStatesEnabled = 5;
        }

        if (gameMode == GameMode.CookieBash)
        {
            _timeBetweenCustomers *= CookieBashCustomerDelayScale;
        }

        if (gameMode == GameMode.RushHour)
        {
            _timeBetweenCustomers *= RushHourCustomerDelayScale;
        }

        if (gameMode == GameMode.MemoryMatch)
        {
            _customersThisLevel = GameMode.mmCustomers(this.level);
        }
        else
        {
            _customersThisLevel = 6 + (int)Mathf.Lerp(0, 134, (level - 1) / 99.0f);
        }

        if (Clerk.Descs[gameState.currentClerk()].name == "Zombie")
        {
            if (gameMode == GameMode.MemoryMatch)
            {
                _customersThisLevel = Mathf.Max((int)(_customersThisLevel * ZombieClerkCustomerScale), GameMode.MinMMCustomers);
            }
            else
            {
                _customersThisLevel = (int)(_customersThisLevel * ZombieClerkCustomerScale);
            }
        }
    }

    private void initializeStateVars()
    {
        _customersServed = 0;
        _customerTime = 0.0f;
        _nextCustomerSpawnTime = 0;
        _customersLeftToSpawn = _customersThisLevel;
        _wrongItemDelay = 0.0f;
        _numAngry = 0;
        _pbbCooldown = 0.0f;
        _bossMatchTime = 60;

        switch (gameMode)
        {
            case GameMode.Tutorial:
                _tutorialSpawnedCustomer = false;
                break;

            case GameMode.Standard:
                _scoreItemsRight = 0;
                _scoreItemsThrown = 0;
                break;

            case GameMode.CookieBash:
                _cookieTarget = _customersThisLevel / 2;
                _cookiesCollected = 0;
                break;

            case GameMode.RushHour:
                _scoreItemsRight = 0;
                _scoreItemsThrown = 0;
                break;

            case GameMode.MemoryMatch:
                break;

            case GameMode.DoubleTrouble:
                _bossCustomersServed = 0;
                _bossCurrentLine = 0;
                _bossThrowRate = Mathf.Lerp(3.8f, 1.5f, level/100.0f);
                _bossThrowTimer = _bossThrowRate;
                break;

            case GameMode.Endless:
                _endlessLevel = EndlessLevelStart;
                _endlessCustomersToNext = EndlessCustomersToNext;
                _scoreLastThrowTime = 0;
                _scoreMultiplier = 1;
                _scoreRetro = 0;
                break;
        }
    }

    private void calculateDropChances()
    {
        string clerkName = Clerk.Descs[gameState.currentClerk()].name;

        if (clerkName == "Superhero")
        {
            _itemPickupSpawnChance = (gameMode == GameMode.Endless ? ItemPickupSpawnChanceRetro : ItemPickupSpawnChance) * 1.05f;
        }
        else
        {
            _itemPickupSpawnChance = gameMode == GameMode.Endless ? ItemPickupSpawnChanceRetro : ItemPickupSpawnChance;
        }

        float coinPickupBaseChance;
        if (level == -1)
        {
            coinPickupBaseChance = CoinPickupSpawnChanceRetro;
        }
        else if (gameMode == GameMode.MemoryMatch)
        {
            coinPickupBaseChance = CoinPickupSpawnChanceMM;
        }
        else if (level <= 20)
        {
            coinPickupBaseChance = CoinPickupSpawnChance1_20 / _customersThisLevel;
        }
        else
        {
            coinPickupBaseChance = CoinPickupSpawnChance21_ / _customersThisLevel;
        }

        if (gameMode == GameMode.DoubleTrouble)
        {
            coinPickupBaseChance *= DoubleTroubleCoinSpawnScale;
        }

        if (clerkName == "Pirate")
        {
            _coinPickupSpawnChance = _itemPickupSpawnChance + coinPickupBaseChance * 1.05f;
        }
        else
        {
            _coinPickupSpawnChance = _itemPickupSpawnChance + coinPickupBaseChance;
        }
    }

    private void initializeUI()
    {
        if (level == -1)
        {
            pauseLevelNum.text = "Retro Frenzy";
        }
        else
        {
            pauseLevelNum.text = "Level " + level;
        }
        pauseLevelNum.Commit();

        pauseRandomSeed.gameObject.SetActive(Debug.isDebugBuild);
        pauseRandomSeed.text = string.Format("Seed: 0x{0:X8}", _randomSeed);
        pauseRandomSeed.Commit();

        itemWheel.gameObject.SetActive(true);
        itemWheel.updateUsable();
        itemWheel.updatePBB(true);

        if (infiniteLives())
        {
            gameCounters.enableLives(false);
        }
        else
        {
            gameCounters.enableLives(true);
            gameCounters.updateLives(_numAngry);
        }

        switch (gameMode)
        {
            case GameMode.Tutorial:
                gameCounters.enableServedCounters(false);
                break;

            case GameMode.Standard:
                gameCounters.enableServedCounters(true);
                break;

            case GameMode.CookieBash:
                gameCounters.enableServedCounters(false);
                gameCounters.enableCookieBash(true);
                break;

            case GameMode.RushHour:
                gameCounters.enableServedCounters(true);
                break;

            case GameMode.MemoryMatch:
                gameCounters.enableServedCounters(true);

                // 4 lines, memorize number of people in each
                // from top to bottom: 5, 5, 4, 4

                bool[][] lines = new bool[][] { new bool[5], new bool[5], new bool[4], new bool[4] };
                bool[] full = new bool[4];

                int totalPositions = 0;
                foreach (bool[] line in lines)
                {
                    totalPositions += line.Length;
                }

                if (totalPositions < GameMode.MaxMMCustomers)
                {
                    throw new UnityException("OOOOOOOOPS add more positions");
                }

                for (int i = 0; i < _customersThisLevel; ++i)
                {
                    int filledLine = randomRange(0, 4);
                    while (full[filledLine])
                    {
                        filledLine = randomRange(0, 4);
                    }

                    int filledPosition = randomRange(0, lines[filledLine].Length);
                    while (lines[filledLine][filledPosition])
                    {
                        filledPosition = randomRange(0, lines[filledLine].Length);
                    }

                    lines[filledLine][filledPosition] = true;

                    bool fullLine = true;
                    foreach (bool b in lines[filledLine])
                    {
                        if (!b)
                        {
                            fullLine = false;
                            break;
                        }
                    }
                    full[filledLine] = fullLine;
                }

                for (int i = 0; i < lines.Length; ++i)
                {
                    bool[] line = lines[i];
                    float positionScale = (MemoryMatchMaxPercentages[i] - MemoryMatchMinPercentages[i]) / Mathf.Max(line.Length - 1, 1);

                    int position = 0;
                    foreach (bool b in line)
                    {
                        if (b)
                        {
                            customerManager.spawnMMCustomer(i, randomDesirables(1), MemoryMatchMinPercentages[i] + positionScale * (line.Length - position - 1));
                        }
                        position++;
                    }
                }
                break;

            case GameMode.DoubleTrouble:
                gameCounters.enableServedCounters(true);
                setupBoss();
                gameCounters.forceUpdateTimeCounter(_bossMatchTime);
                break;

            case GameMode.Endless:
                gameCounters.enableServedCounters(true);
                break;
        }
    }

    private void endLevel()
    {
        StopCoroutine("customerGenCoro");
        _levelEndTime = Time.time;

        stopPowerups();
        if (infiniteCustomers())
        {
            pause(true);
        }
        else
        {
            colorWheel.paused = true;
            itemWheel.paused = true;
        }

        gameState.addHappyCustomers(_customersServed);

        _gameOver = false;
        levelEndDoors.showUp();
    }

    private void gameOver()
    {
        StopCoroutine("customerGenCoro");
        pause(true);

        stopPowerups();
        soundManager.StopMusic();

        if (gameMode == GameMode.Endless)
        {
            soundManager.PlaySound(soundManager.retroGameOverMusic);
        }
        else
        {
            soundManager.PlaySound(soundManager.gameOverMusic);
        }

        _gameOver = true;
        levelEndDoors.showUp();
    }

    private void stopPowerups()
    {
        if (_slowpokeTimer > 0.0f)
        {
            _slowpokeTimer = 0.0f;
            gameCounters.turnItemOff(Item.Type.Slowpoke);
        }

        customerManager.turnOffPowerups();
    }

    private void doorsFinishedOpening()
    {
        if (_gameOver)
        {
            gameOverPBBButton.SetActive(!gameState.canUseItem(0));
            gameOverStoreTease.SetActive(!gameOverPBBButton.activeSelf);
            gameOverScreen.SetActive(true);

            if (gameMode == GameMode.Endless)
            {
                levelEndTallies.showUp(this, level, _scoreRetro, new int[] {0, 0, 0});
            }
        }
        else
        {
            if (level != -1)
            {
                gameState.beatLevel(level);
            }
            levelEndPBBButton.SetActive(!gameState.canUseItem(0));

            if (level >= 1 && level < GameState.NumLevels)
            {
                levelEndNextLevelButton.SetActive(true);
            }
            else
            {
                levelEndNextLevelButton.SetActive(false);
            }

            levelEndTallies.showUp(this, level, calculateScore(), ScoreThresholds);
        }
    }

    public void ReplayLevel()
    {
        level--;
        NextLevel();
    }

    public void NextLevel()
    {
        if (gameOverScreen.activeSelf)
        {
            gameOverScreen.SetActive(false);
        }

        levelEndTallies.goAway();
        levelEndDoors.goAway();
    }

    private void doorsScreenBlack()
    {
        pause(true);
        teardownLevel();
        setupLevel(level + 1);
    }

    private void doorsGone()
    {
        beginLevel();
    }

    private void teardownLevel()
    {
        stopPowerups();

        clearEverything();

        switch (gameMode)
        {
            case GameMode.Tutorial:
                break;

            case GameMode.Standard:
                break;

            case GameMode.CookieBash:
                gameCounters.enableCookieBash(false);
                break;

            case GameMode.RushHour:
                break;

            case GameMode.MemoryMatch:
                break;

            case GameMode.DoubleTrouble:
                bossDisplay.gameObject.SetActive(false);
                break;

            case GameMode.Endless:
                break;
        }
    }

    private void clearEverything()
    {
        StopCoroutine("customerGenCoro");
        customerManager.clearCustomers();
        clearThrowables();
        clearPickups();
        clearScores();
    }

    private bool infiniteLives()
    {
        return gameMode == GameMode.DoubleTrouble;
    }

    private bool infiniteCustomers()
    {
        return gameMode == GameMode.CookieBash || gameMode == GameMode.DoubleTrouble || gameMode == GameMode.Endless;
    }

    private void setupBoss()
    {
        bossDisplay.gameObject.SetActive(true);
        bossDisplay.SetSprite("Boss " + UnityEngine.Random.Range(1, 6));
    }

    private int calculateScore()
    {
        float scoreScale = 0.0f;

        switch (gameMode)
        {
            case GameMode.Tutorial:
                break;

            case GameMode.Standard:
            case GameMode.RushHour:
                float rightPercentage = (float) _scoreItemsRight/(float)_scoreItemsThrown;
                scoreScale = 0.6f * rightPercentage * rightPercentage * rightPercentage + 0.2f * (2 - _numAngry);
                break;

            case GameMode.CookieBash:
                float percentagePossible = Mathf.Clamp((float)_customersServed / (float)_cookieTarget, 1.0f, 2.25f);
                scoreScale = 1.0f - (percentagePossible - 1.0f)/1.25f;
                break;

            case GameMode.MemoryMatch:
                if (_numAngry == 0)
                {
                    scoreScale = 1.0f;
                }
                else if (_numAngry == 1)
                {
                    scoreScale = 0.7f;
                }
                else {
                    scoreScale = 0.3f;
                }
                break;

            case GameMode.DoubleTrouble:
                float bosspercent = Mathf.Clamp((float)_customersServed / (float)_bossCustomersServed, 1.0f, 2.25f);
                scoreScale = (bosspercent - 1.0f)/1.25f;
                break;

            case GameMode.Endless:
                break;
        }
        int finalScore = MinScore + (int)(scoreScale * (MaxScore - MinScore));
        finalScore = finalScore / 10;
        finalScore = finalScore * 10;
        return finalScore;
    }
}
