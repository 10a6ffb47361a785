/*
 * Plays looping ambient sound matched to the WeatherManager's currentWeather, fading out to
 * silence and back in with the new clip whenever the weather changes, and offers one-shot
 * countdown sounds and a music start. Start stops the music and sets it to loop, then starts the
 * ambient instantly; Update polls the weather each frame against lastWeather and calls PlayAmbient
 * on a change. At most one fade coroutine runs, because each new request stops the previous one
 * first.
 */
using UnityEngine;
using System.Collections;

public class GameAudioManager : MonoBehaviour
{
    [Header("Propojení")]
    public WeatherManager weatherManager; // Logika ze scény

    [Header("Audio Kanály (Audio Sources)")]
    [Tooltip("Kanál pro hlavní hudbu (Theme)")]
    public AudioSource musicSource;
    [Tooltip("Kanál pro zvuky počasí a prostředí")]
    public AudioSource ambientSource;
    [Tooltip("Kanál pro systémové zvuky (Odpočet)")]
    public AudioSource sfxSource;

    [Header("Zvuky Počasí")]
    public AudioClip clearAmbient;
    public AudioClip nightAmbient;
    public AudioClip rainAmbient;
    
    [Tooltip("Jak rychle se prolnou zvuky při změně počasí")]
    public float ambientFadeSpeed = 1.5f;
    [Range(0f, 1f)]
    public float maxAmbientVolume = 0.8f;

    [Header("Zvuky Odpočtu")]
    public AudioClip beepSound; // Zvuk "Pípnutí"
    public AudioClip goSound;   // Zvuk startu

    /// <summary>
    /// Assigned only when a weatherManager is linked; Update compares against it to detect a
    /// change.
    /// </summary>
    private WeatherType lastWeather;
    private Coroutine ambientFadeCoroutine;

    void Start()
    {
        if (musicSource != null)
        {
            musicSource.Stop();
            musicSource.loop = true;
        }

        // Při startu spustí zvuk prostředí podle aktuálního počasí
        if (weatherManager != null)
        {
            lastWeather = weatherManager.currentWeather;
            PlayAmbient(GetAmbientForWeather(lastWeather), true); // true = rychlý start bez fade
        }
    }

    void Update()
    {
        // Sleduje, jestli se změnilo počasí
        if (weatherManager != null && weatherManager.currentWeather != lastWeather)
        {
            lastWeather = weatherManager.currentWeather;
            PlayAmbient(GetAmbientForWeather(lastWeather), false); // Plynulé prolnutí
        }
    }

    /// <summary>
    /// Any weather value other than these three falls back to clearAmbient.
    /// </summary>
    AudioClip GetAmbientForWeather(WeatherType weather)
    {
        switch (weather)
        {
            case WeatherType.Clear: return clearAmbient;
            case WeatherType.Night: return nightAmbient;
            case WeatherType.Rain: return rainAmbient;
            default: return clearAmbient;
        }
    }

    void PlayAmbient(AudioClip newClip, bool instant)
    {
        // On a missing clip it returns, leaving the old ambient playing; lastWeather is already
        // updated, so the same weather is not retried.
        if (ambientSource == null || newClip == null) return;

        // Stopping the old fade keeps two coroutines from fighting over volume; the new fade
        // starts from whatever volume the stopped one reached.
        if (ambientFadeCoroutine != null) StopCoroutine(ambientFadeCoroutine);

        if (instant)
        {
            ambientSource.clip = newClip;
            ambientSource.volume = maxAmbientVolume;
            ambientSource.loop = true;
            ambientSource.Play();
        }
        else
        {
            ambientFadeCoroutine = StartCoroutine(FadeToNewAmbient(newClip));
        }
    }

    IEnumerator FadeToNewAmbient(AudioClip newClip)
    {
        // FÁZE 1: Utlumíme aktuální zvuk dolů na nulu
        while (ambientSource.volume > 0f)
        {
            // With volume 0.8 and ambientFadeSpeed 1.5 the fade-out takes about 0.53 s, and the
            // fade-in back to 0.8 takes about as long.
            ambientSource.volume -= Time.deltaTime * ambientFadeSpeed;
            yield return null;
        }

        // FÁZE 2: Vyměníme klip a hrajeme dál
        ambientSource.clip = newClip;
        // Play restarts the source with the new clip; loop is not set here, so it keeps the value
        // set by an earlier instant start.
        ambientSource.Play();

        // FÁZE 3: Postupně zesilujeme nový zvuk nahoru na cílovou hlasitost
        while (ambientSource.volume < maxAmbientVolume)
        {
            ambientSource.volume += Time.deltaTime * ambientFadeSpeed;
            yield return null;
        }
    }

    // --- PUBLIC METODY PRO VOLÁNÍ Z GAME MANAGERA / COUNTDOWN ---

    public void PlayBeep()
    {
        if (sfxSource != null && beepSound != null)
            sfxSource.PlayOneShot(beepSound);
    }

    public void PlayGo()
    {
        if (sfxSource != null && goSound != null)
            sfxSource.PlayOneShot(goSound);
    }

    public void PlayMusic()
    {
        // Checking isPlaying means repeated calls do not restart the music from the beginning.
        if (musicSource != null && !musicSource.isPlaying)
        {
            musicSource.Play();
            Debug.Log("Hudba byla spuštěna po odpočtu!");
        }
    }
}
