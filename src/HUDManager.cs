/*
 * Keeps the HUD in step with the player's car and the weather by polling every frame. Start looks
 * up the three upgrade components on the car once and draws the first icons. Update then redraws
 * the weather icon when the weather changes and the upgrade icon when the held upgrade changes. It
 * also plays the sound and icon pop on the frame an upgrade turns active, and fills the cooldown
 * pie. The last* fields hold the previous frame's state, which these change checks compare
 * against.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HUDManager : MonoBehaviour
{
    [Header("Propojení s hrou")]
    public WeatherManager weatherManager;
    public GameObject playerCar;

    [Header("UI Ikonky")]
    public Image upgradeImage;
    public Image weatherImage;

    [Header("UI Speciální (Koláč a Efekty)")]
    [Tooltip("Sem přetáhni ten svůj černý stín odpočtu (Filled, Radial 360)")]
    public Image cooldownImage;
    public GameObject glowBackground;
    public GameObject speedLinesUI;

    [Header("Obrázky Počasí a Upgradů")]
    public Sprite iconClear;
    public Sprite iconRain;
    public Sprite iconNight;
    public Sprite iconLizard;
    public Sprite iconHound;
    public Sprite iconBoar;

    [Header("Zvuky a Vizuál při zmáčknutí")]
    public AudioSource activationAudioSource;
    public AudioClip activationSound;

    // Interní vazby ze hry
    private Upgrade_Jesterka jesterka;
    private Upgrade_Chrt chrt;
    private Upgrade_Kanec kanec;

    /// <summary>
    /// Starts at -1, which no computed state equals, so the first UpdateUpgradeUI call always draws
    /// the icon.
    /// </summary>
    private int lastUpgradeState = -1;
    private WeatherType lastWeather;
    /// <summary>
    /// Lets CheckActivationEffects react only on the frame an activation begins, not on every
    /// active frame.
    /// </summary>
    private bool wasActiveLastFrame = false;

    void Start()
    {
        // Automatické Plug-and-Play vytažení skriptů z auta
        if (playerCar != null)
        {
            // These are fetched only here, so a component missing from the car stays null and
            // every check below ignores that upgrade.
            jesterka = playerCar.GetComponent<Upgrade_Jesterka>();
            chrt = playerCar.GetComponent<Upgrade_Chrt>();
            kanec = playerCar.GetComponent<Upgrade_Kanec>();
        }

        // --- BEZPEČNOSTNÍ SCHVÁLENÍ (Reset po restartu scény) ---
        if (glowBackground != null) glowBackground.SetActive(false);
        if (cooldownImage != null) cooldownImage.gameObject.SetActive(false);

        // Okamžité vykreslení výchozího počasí
        UpdateWeatherUI(weatherManager != null ? weatherManager.currentWeather : WeatherType.Clear);
        UpdateUpgradeUI();
    }

    void Update()
    {
        // 1. Kontrola počasí (aktualizuje se jen, když se přepne)
        if (weatherManager != null && weatherManager.currentWeather != lastWeather)
        {
            UpdateWeatherUI(weatherManager.currentWeather);
        }

        // 2. Sledování změn UI ikon zvířat
        UpdateUpgradeUI();

        // 3. Sledování vizuálu aktivace (Zvuk + Plamen + Chrt)
        CheckActivationEffects();

        // 4. Koláč odpočtu (cooldown)
        HandleCooldownPie();
    }

    void UpdateWeatherUI(WeatherType weather)
    {
        // Stored before the image check, so Update stops calling this for the same weather even
        // when there is no image.
        lastWeather = weather;
        if (weatherImage == null) return;

        weatherImage.enabled = true;

        // If the sprite for this weather is missing, the icon shown before stays.
        switch (weather)
        {
            case WeatherType.Clear:
                if (iconClear != null) weatherImage.sprite = iconClear;
                break;

            case WeatherType.Rain:
                if (iconRain != null) weatherImage.sprite = iconRain;
                break;

            case WeatherType.Night:
                if (iconNight != null) weatherImage.sprite = iconNight;
                break;
        }
    }

    void UpdateUpgradeUI()
    {
        int currentState = 0;

        // Upgrades are checked in a fixed order and the first one held wins: holding the lizard
        // and the hound at once gives state 1.
        if (jesterka != null && jesterka.hasUpgrade) currentState = 1;
        else if (chrt != null && chrt.hasUpgrade) currentState = 2;
        else if (kanec != null && kanec.hasUpgrade) currentState = 3;

        // Pokud se stav nezměnil, neděláme nic (ideální pro výkon procesoru)
        if (currentState == lastUpgradeState) return;

        lastUpgradeState = currentState;

        if (upgradeImage == null) return;

        switch (currentState)
        {
            case 0: // Prázdná
                upgradeImage.enabled = false;
                break;

            case 1: // Ještěrka
                upgradeImage.sprite = iconLizard;
                upgradeImage.enabled = true;
                break;

            case 2: // Chrt
                upgradeImage.sprite = iconHound;
                upgradeImage.enabled = true;
                break;

            case 3: // Kanec
                upgradeImage.sprite = iconBoar;
                upgradeImage.enabled = true;
                break;
        }
    }

    // Odpočet se mění každý snímek, proto se na rozdíl od ikonek překresluje pořád
    void HandleCooldownPie()
    {
        if (cooldownImage == null) return;

        bool showPie = false;
        float current = 0f;
        // Stays at 1 when no upgrade is cooling down; the pie is then hidden and no division
        // happens.
        float max = 1f;

        if (jesterka != null && jesterka.hasUpgrade && jesterka.isCooldown)
        {
            showPie = true;
            current = jesterka.cooldownTimer;
            max = jesterka.cooldownDuration;
        }
        else if (chrt != null && chrt.hasUpgrade && chrt.isCooldown)
        {
            showPie = true;
            current = chrt.cooldownTimer;
            max = chrt.cooldownDuration;
        }
        else if (kanec != null && kanec.hasUpgrade && kanec.isCooldown)
        {
            showPie = true;
            current = kanec.cooldownTimer;
            max = kanec.cooldownDuration;
        }

        if (showPie)
        {
            if (!cooldownImage.gameObject.activeSelf) cooldownImage.gameObject.SetActive(true);
            // Fill is the timer over its duration, so 2 of 5 seconds gives 0.4 of the circle.
            cooldownImage.fillAmount = current / max;
        }
        else
        {
            // The pie is reset and hidden only once, on the frame it stops being needed.
            if (cooldownImage.gameObject.activeSelf)
            {
                cooldownImage.fillAmount = 0f;
                cooldownImage.gameObject.SetActive(false);
            }
        }
    }
    void CheckActivationEffects()
    {
        bool isAnyActive = false;
        if (jesterka != null && jesterka.isUpgradeActive) isAnyActive = true;
        else if (chrt != null && chrt.isUpgradeActive) isAnyActive = true;
        else if (kanec != null && kanec.isUpgradeActive) isAnyActive = true;

        // Rising edge: the sound and pop happen once per activation, however many frames it stays
        // active.
        if (isAnyActive && !wasActiveLastFrame)
        {
            if (activationAudioSource != null && activationSound != null)
                activationAudioSource.PlayOneShot(activationSound);

            // Cancels a pop still in progress so the new one restarts from full size; this
            // component starts no other coroutine.
            StopAllCoroutines();
            StartCoroutine(PopIconRoutine());
        }

        // Žhavý plamen
        if (glowBackground != null) glowBackground.SetActive(isAnyActive);

        // Rychlé čáry pro Chrta
        if (speedLinesUI != null)
        {
            // The speed lines follow only the hound upgrade, while the glow above follows any
            // active upgrade.
            bool chrtActive = (chrt != null && chrt.isUpgradeActive);
            speedLinesUI.SetActive(chrtActive);
            // Lehké vlnění rychlostních čar pro nebezpečný frenetický pocit
            if (chrtActive)
            {
                // Swings the lines between -10 and +10 degrees, with one full swing about every
                // 0.16 seconds.
                float ripple = Mathf.Sin(Time.time * 40f) * 10f;
                speedLinesUI.transform.localRotation = Quaternion.Euler(0, 0, ripple);
            }
        }

        wasActiveLastFrame = isAnyActive;
    }

    IEnumerator PopIconRoutine()
    {
        if (upgradeImage == null) yield break;

        // The icon jumps to 140% size and then shrinks back to normal.
        Vector3 popScale = new Vector3(1.4f, 1.4f, 1f);
        upgradeImage.transform.localScale = popScale;

        float t = 0f;
        while (t < 1f)
        {
            // t grows by 6 per second, so the shrink lasts about a sixth of a second at any frame
            // rate.
            t += Time.deltaTime * 6f;
            upgradeImage.transform.localScale = Vector3.Lerp(popScale, Vector3.one, t);
            yield return null;
        }
        upgradeImage.transform.localScale = Vector3.one;
    }
}
