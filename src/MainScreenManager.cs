/*
 * Runs the title screen intro, after an optional ad, as a chain of iTween animations where each
 * stage starts from the previous one's completion callback. The logo drops, then the dust fades
 * while the camera shakes, and when the shake ends the music starts and the start button springs
 * in and keeps wiggling. Callbacks are named by string, so renaming those methods quietly breaks
 * the chain.
 */
using System.Collections;
using UnityEngine;

public class MainScreenManager : MonoBehaviour {
    public Transform startButton;
    public Transform startButtonTarget;
    public GameObject frenzyLogo;
    public Transform frenzyLogoTarget;
    public tk2dSprite dustSprite;
    public GameObject cam2D;

    private SoundManager soundManager;
    
	void Start () {
        soundManager = PersistentObjects.soundManager;
        soundManager.StopMusic();

        GameState state = PersistentObjects.gameState;
        state.adStartup();

        // When the ad is shown, showIntroSequence is handed over as its callback, so the intro
        // begins only when the ad manager calls it back.
        if (state.shouldShowMainScreenAd())
        {
            Debug.Log("Showing main screen ad");
            PersistentObjects.adManager.showMainscreen(showIntroSequence);
        }
        else
        {
            showIntroSequence();
        }
	}

    void showIntroSequence()
    {
        soundManager.PlaySound(soundManager.logoFallSound);

        // logoFallen runs on this object once the 1.2 s fall, begun after 0.2 s, completes.
        iTween.MoveTo(frenzyLogo,
            iTween.Hash("position", frenzyLogoTarget.position, 
                "delay", 0.2f, 
                "time", 1.2f, 
                "easetype", "easeInCubic",
                "oncomplete", "logoFallen",
                "oncompletetarget", gameObject));
    }

    void logoFallen()
    {
        soundManager.PlaySound(soundManager.logoLandSound);

        dustSprite.gameObject.SetActive(true);

        // Tweens a colour from opaque to transparent white over 0.6 s; setDustAlpha receives each
        // value and hideDust deactivates the sprite at the end.
        iTween.ValueTo(dustSprite.gameObject,
            iTween.Hash("time", 0.6f,
                "from", new Color(1, 1, 1, 1),
                "to", new Color(1, 1, 1, 0),
                "easetype", "easeInCubic",
                "onupdate", "setDustAlpha",
                "onupdatetarget", gameObject,
                "oncomplete", "hideDust",
                "oncompletetarget", gameObject));

        // The shake, not the dust fade, drives the next stage: introDone fires after 0.5 s.
        iTween.ShakePosition(cam2D, 
            iTween.Hash("amount", new Vector3(0.8f, 0.8f, 0.0f),
                "time", 0.5f,
                "oncomplete", "introDone",
                "oncompletetarget", gameObject));
    }

    void setDustAlpha(Color c)
    {
        dustSprite.color = c;
    }

    void hideDust()
    {
        dustSprite.gameObject.SetActive(false);
    }

    void introDone()
    {
        soundManager.PlayMusic(soundManager.mainScreenMusic);

        iTween.MoveTo(startButton.gameObject,
            iTween.Hash("position", startButtonTarget.position, 
                "delay", 0.4f, 
                "time", 0.7f, 
                "easetype", "spring"));

        StartCoroutine(buttonWiggle());
    }
    
    public void EnterButton()
    {
        soundManager.PlaySound(soundManager.buttonSound);
        NotificationCenter.Post(NotificationType.LoadLevel, "Lobby");
    }

    /// <summary>
    /// Punches the start button's scale every 2.5 s for as long as this object lives; the loop
    /// never exits on its own.
    /// </summary>
    IEnumerator buttonWiggle()
    {
        while (true)
        {
            yield return new WaitForSeconds(2.5f);
            iTween.PunchScale(startButton.gameObject, new Vector3(0.1f, 0.1f, 0.0f), 0.6f);
        }
    }
}
