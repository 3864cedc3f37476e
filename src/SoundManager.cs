/*
 * Plays all audio through four AudioSources that Awake adds to this object: one for overlapping
 * one-shot effects, one looping effect, looping music and a one-shot fanfare. The music's volume
 * is shared by three paths: PlayMusic sets it, the fade-out coroutine lowers it to zero, and the
 * fanfare coroutine drops it to the dimmed level and raises it again afterwards.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the game's sounds through its own AudioSources: one-shot effects, one looping effect, the
/// music and a fanfare that dims the music while it plays.
/// </summary>
public class SoundManager : MonoBehaviour {
    public AudioClip mainScreenMusic, gameMusic, bossMusic, retroGameMusic;
    public AudioClip gameOverMusic, retroGameOverMusic, highScoreFanfare;
    public AudioClip buttonSound, registerSound, logoFallSound, logoLandSound;
    public AudioClip wooshSound, retroWooshSound, throwCorrectSound, throwWrongSound, loseLifeSound;
    public AudioClip pickupCoinSound, pickupPowerupSound, timerBeepSound;
    public AudioClip speedySound, halfoffSound, slowpokeSound, takeabreakSound;
    public AudioClip pointTallyLoop, retroPointTallyLoop, star1Sound, star2Sound, star3Sound;

    const float MusicVolume = 1f;
    const float DimmedMusicVolume = 0.3f;

    AudioSource _sounds, _loop, _music, _fanfare;

    void Awake() {
        _sounds = addSource(false);
        _loop = addSource(true);
        _music = addSource(true);
        _fanfare = addSource(false);
    }

    AudioSource addSource(bool loop) {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.loop = loop;
        return source;
    }

    public void PlaySound(AudioClip clip) {
        _sounds.PlayOneShot(clip);
    }

    public void PlayLoop(AudioClip clip) {
        _loop.clip = clip;
        _loop.Play();
    }

    public void StopLoop() {
        _loop.Stop();
    }

    public void PlayMusic(AudioClip clip) {
        Debug.Log("Music: " + (clip ? clip.name : "none"));
        StopCoroutine("fadeOutCoro");
        // Music started during a fanfare begins dimmed; dimMusicCoro raises it to full when the
        // fanfare ends, because it checks for exactly the dimmed volume.
        _music.volume = _fanfare.isPlaying ? DimmedMusicVolume : MusicVolume;
        _music.clip = clip;
        _music.Play();
    }

    public void StopMusic() {
        StopCoroutine("fadeOutCoro");
        _music.Stop();
    }

    public void FadeOutMusic(float seconds) {
        StopCoroutine("fadeOutCoro");
        // The fade is started by name because StopCoroutine with a string only stops coroutines
        // started that way, which lets PlayMusic, StopMusic and a second fade cancel it.
        StartCoroutine("fadeOutCoro", seconds);
    }

    /// <summary>
    /// Lowers the volume to nothing over the given time, then stops the music.
    /// </summary>
    IEnumerator fadeOutCoro(float seconds) {
        float start = _music.volume;
        for (float t = 0; t < seconds; t += Time.deltaTime) {
            // With start 1 and seconds 2, at t = 0.5 the volume is 1 * (1 - 0.25) = 0.75.
            _music.volume = start * (1 - t / seconds);
            yield return null;
        }
        _music.volume = 0;
        _music.Stop();
    }

    public void PlayFanfare(AudioClip clip) {
        _fanfare.clip = clip;
        _fanfare.Play();
        StartCoroutine(dimMusicCoro());
    }

    IEnumerator dimMusicCoro() {
        // Only lowers, so music already quieter from a fade is not raised.
        if (_music.volume > DimmedMusicVolume) _music.volume = DimmedMusicVolume;
        while (_fanfare.isPlaying) yield return null;
        // Music that was stopped or faded below the dimmed level is left as it is.
        if (_music.isPlaying && _music.volume == DimmedMusicVolume) _music.volume = MusicVolume;
    }
}
