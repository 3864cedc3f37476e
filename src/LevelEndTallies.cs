/*
 * Shows the end-of-level results panel. showUp resets and hides every counter, then starts
 * tallyCoro. tallyCoro counts the score up, lights stars as thresholds are passed, records the
 * stars and high score in GameState, and then reveals the customer and time counters and the
 * buttons. For the Tutorial level (the retro room) it skips stars, customers and time and records
 * a retro score instead. goAway stops star animations and particles, and ShareScore posts the
 * score and pays coins when the post succeeds.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelEndTallies : MonoBehaviour {
    #region Constants

    private const float ParticleTime = 1;

    #endregion
    #region Inspector
    
    public GameObject StarParticlePrefab;
    public tk2dSprite[] stars;
    public ParticleSystem[] particles;
    public tk2dTextMesh scoreCounter;
    public tk2dTextMesh customerCounter;
    public tk2dTextMesh timeCounter;
    public GameObject highScoreAlert;
    public GameObject fbButton;
    public GameObject fbError;
    public GameObject buttons;

    #endregion

    #region Members

    private GameState _gameState;
    private SoundManager _soundManager;
    private float _particleStartY;
    private float _particleEndY;

    private int _level;
    private int _playerScore;
    private bool _sharing;

    #endregion

	#region Methods 

    private void Awake() {
        _gameState = PersistentObjects.gameState;
        _soundManager = PersistentObjects.soundManager;

        if (stars[0] != null) {
            _particleStartY = particles[0].transform.localPosition.y;
            // Star particles travel between mirrored heights, for example from 1.5 down to -1.5.
            _particleEndY = -_particleStartY;
        }
    }

    public void showUp(GameManager gameManager, int level, int playerScore, int[] starScores) {
        _level = level;
        _playerScore = playerScore;

        fbButton.SetActive(false);
        fbError.SetActive(false);
        highScoreAlert.SetActive(false);
        scoreCounter.text = "0";
        scoreCounter.Commit();
        scoreCounter.gameObject.SetActive(false);
        if (level != GameMode.Tutorial) {
            for (int i = 0; i < stars.Length; i++) {
                stars[i].SetSprite("Star-Empty");
            }
            customerCounter.text = gameManager.customersServed.ToString();
            customerCounter.Commit();
            customerCounter.gameObject.SetActive(false);
            int time = gameManager.timeLastLevelTook;
            int seconds = time%60;
            // Formats as minutes:seconds padded to two digits, so a time of 125 becomes "2:05".
            timeCounter.text = (time/60) + ":" + (seconds < 10 ? "0"+seconds : ""+seconds);
            timeCounter.Commit();
            timeCounter.gameObject.SetActive(false);
        }
        buttons.SetActive(false);
        gameObject.SetActive(true);

        // The coroutine is started after activating the object, since Unity cannot start
        // coroutines on an inactive object.
        StartCoroutine(tallyCoro(level, playerScore, starScores));
    }

    #endregion

    #region Coros

    private System.Collections.IEnumerator tallyCoro(int level, int playerScore, int[] starScores) {
        // These WaitForSeconds objects are created once and reused on every yield.
        var delay = new WaitForSeconds(0.6f);
        var smallDelay = new WaitForSeconds(0.03f);

        if (level == GameMode.Tutorial) {
            yield return new WaitForSeconds(1.4f);
        }
        else {
            yield return delay;
        }

        scoreCounter.gameObject.SetActive(true);

        var score = 0;
        var starIdx = 0;
        _soundManager.PlayLoop(level == GameMode.Tutorial ? _soundManager.retroPointTallyLoop : _soundManager.pointTallyLoop);
        while(score < playerScore) {
            // Adds 100 per step, with a smaller last step. A score of 250 shows 100, 200 and then
            // 250.
            score += Mathf.Min(100, playerScore - score);
            scoreCounter.text = score.ToString();
            scoreCounter.Commit();

            if (level != GameMode.Tutorial) {
                // At most one star lights per step, and starIdx ends as the number of stars
                // earned.
                if (starIdx < stars.Length && score >= starScores[starIdx]) {
                    // Started by name so that goAway's StopCoroutine("enableStar") can stop it.
                    StartCoroutine("enableStar", starIdx++);
                }
            }
            yield return smallDelay;
        }

        _soundManager.StopLoop();

        if (level == GameMode.Tutorial) {
            if (_gameState.newRetroScore(playerScore)) {
                // Retro high scores show the alert without the fanfare or the scale-in.
                highScore(false);
            }
        }
        else {
            _gameState.setLevelStars(level, starIdx);
            if (_gameState.newHighScore(level, playerScore)) {
                highScore(true);
            }
            yield return delay;
            customerCounter.gameObject.SetActive(true);
            yield return delay;
            timeCounter.gameObject.SetActive(true);
        }

        buttons.SetActive(true);
        fbButton.SetActive(true);
        // Clears the flag so that ShareScore can post again.
        _sharing = false;
    }

    #endregion

    #region Public

    public void goAway() {
        StopCoroutine("enableStar");
        if (particles[0] != null) {
            foreach (var p in particles) {
                p.Stop();
                p.Clear();
            }
        }
        gameObject.SetActive(false);
    }
    #endregion
    #region Coro

    // Takes params weird cause it's a coro
    private System.Collections.IEnumerator enableStar(int idx) {
        if (idx == 0) _soundManager.PlaySound(_soundManager.star1Sound);
        if (idx == 1) _soundManager.PlaySound(_soundManager.star2Sound);
        if (idx == 2) _soundManager.PlaySound(_soundManager.star3Sound);
        stars[idx].SetSprite("Star");
        iTween.ScaleFrom(stars[idx].gameObject, new Vector3(1.3f, 1.3f, 1), 0.3f);
        var part = particles[idx];

        var pos = part.transform.localPosition;
        pos.y = _particleStartY;
        part.transform.localPosition = pos;
        part.Play();
        var time = ParticleTime;
        while (time > 0) {
            // Linear progress over ParticleTime. After 0.25 seconds the particle is a quarter of
            // the way from the start height to the end height.
            pos.y = Mathf.Lerp(_particleStartY, _particleEndY, (ParticleTime - time) / ParticleTime);
            part.transform.localPosition = pos;
            yield return null;
            time -= Time.deltaTime;
        }
    }
    #endregion

    #region util

    private void highScore(bool playSound) {
        highScoreAlert.SetActive(true);
        if (playSound) {
            _soundManager.PlayFanfare(_soundManager.highScoreFanfare);
            // Starts at zero scale so that the spring tween grows the alert to full size.
            highScoreAlert.transform.localScale = new Vector3(0, 0, 1);
            iTween.ScaleTo(highScoreAlert, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 0.3f, "easetype", "spring"));
        }
    }

    private void ShareScore() {
        // Ignores repeat calls while a post is pending. The flag is cleared again only when a new
        // tally finishes.
        if (_sharing) {return;}
        Debug.Log("SHARIIIIING");
        _sharing = true;
        string message;
        if (_level == GameMode.Tutorial) {
            message = string.Format("I just got a score of {0} in the Retro Room in Reel Shack Frenzy!", _playerScore);
        }
        else {
            message = string.Format("I just got a score of {0} on level {1} of Reel Shack Frenzy!", _playerScore, _level);
        }
        // The share button is hidden whatever the result. Success plays a sound and gives 5 coins,
        // and failure shows the error object.
        FacebookManager.postMessage(message, (success) => {
            fbButton.SetActive(false);
            if (success) {
                _soundManager.PlaySound(_soundManager.pickupCoinSound);
                PersistentObjects.gameState.giveCoins(5);
            }
            else {
                fbError.SetActive(true);
            }
        });
    }
    #endregion
}
