/*
 * Gives a car rain immunity and a puddle-dropping boost while hasUpgrade is set. Each frame it
 * sets ignoreRainEffects on the WeatherPhysicsHandler, counts down the cooldown and eases
 * desiredMaxSpeed toward a target chosen by the weather. Activation runs a routine that drops
 * puddle prefabs behind the car for activeDuration and then starts the cooldown.
 */
using System.Collections;
using UnityEngine;

public class Upgrade_Jesterka : MonoBehaviour
{
    [Header("Stav Upgradu")]
    public bool hasUpgrade = false;
    public bool isUpgradeActive = false;
    public bool isCooldown = false;
    public float cooldownTimer = 0f;

    [Header("Nastavení Schopnosti")]
    public float activeDuration = 4f;
    public float cooldownDuration = 10f;
    public KeyCode activationKey = KeyCode.E;

    [Header("Ještěrka (Balanc a Kaluže)")]
    public float drySpeedMultiplier = 1.05f;
    public float rainSpeedMultiplier = 1.25f;
    [Tooltip("Jak často vypadne louže (v sekundách)")]
    public float dropInterval = 0.5f;
    [Tooltip("Za kolik vteřin louže na zemi zmizí")]
    public float puddleLifetime = 8f;

    [Header("Propojení")]
    public WeatherManager weatherManager;
    public Player playerScript;
    public WeatherPhysicsHandler weatherPhysics;

    [Header("UI a Vizuály")]
    public GameObject[] wheelSpikes;
    
    [Tooltip("Sem přetáhni prefab bahenní kaluže")]
    public GameObject puddlePrefab;
    [Tooltip("Prázdný objekt vzadu za autem, odkud louže padají")]
    public Transform dropPoint;

    private float originalMaxSpeed;
    private bool visualsUpdated = false;

    void Start()
    {
        if (playerScript == null) playerScript = GetComponent<Player>();
        if (weatherPhysics == null) weatherPhysics = GetComponent<WeatherPhysicsHandler>();
        // Captured once, so every later target is a multiple of the max speed the car had when
        // this component started.
        if (playerScript != null) originalMaxSpeed = playerScript.desiredMaxSpeed;
    }

    void Update()
    {
        // Logika vizuálu (kolíky a efekty)
        if (hasUpgrade && !visualsUpdated)
        {
            UpdateVisuals(true); // Zapnout kolíky
            visualsUpdated = true;
        }
        else if (!hasUpgrade && visualsUpdated)
        {
            UpdateVisuals(false); // Vypnout kolíky
            // The max speed is restored at once, not eased, because the easing further down is
            // skipped without the upgrade.
            visualsUpdated = false;
            // Upgrade odebrán i během boostu: vrátí se původní maximální rychlost
            if (playerScript != null) playerScript.desiredMaxSpeed = originalMaxSpeed;
        }

        // Pokud upgrade nemá, déšť na auto působí (jako na všechny)
        if (!hasUpgrade) 
        {
            // Cleared on every frame without the upgrade, so rain grip applies again as soon as
            // hasUpgrade is turned off.
            if (weatherPhysics != null) weatherPhysics.ignoreRainEffects = false;
            return;
        }

        // Ještěrka v dešti neklouže
        if (weatherPhysics != null) weatherPhysics.ignoreRainEffects = true;

        // Odpočet
        if (isCooldown)
        {
            cooldownTimer -= Time.deltaTime;
            if (cooldownTimer <= 0f) isCooldown = false;
        }

        // Vstup
        if (playerScript != null && !playerScript.isBot && Input.GetKeyDown(activationKey) && !isCooldown && !isUpgradeActive)
        {
            StartCoroutine(ActivateAbilityRoutine());
        }

        // 🔥 BOOST RYCHLOSTI
        float targetMaxSpeed = originalMaxSpeed;

        if (isUpgradeActive)
        {
            if (weatherManager != null && weatherManager.currentWeather == WeatherType.Rain)
            {
                // With the default multipliers, a max speed of 20 becomes 25 in rain and 21 in dry
                // weather.
                targetMaxSpeed = originalMaxSpeed * rainSpeedMultiplier; // v dešti rychlejší
            }
            else
            {
                targetMaxSpeed = originalMaxSpeed * drySpeedMultiplier;
            }
        }

        // Hladké přelití rychlosti
        if (playerScript != null)
        {
            // Also runs after the boost ends, easing the speed back toward the captured value by
            // about 8% of the gap per frame at 60 fps.
            playerScript.desiredMaxSpeed = Mathf.Lerp(playerScript.desiredMaxSpeed, targetMaxSpeed, 5f * Time.deltaTime);
        }
    }

    public void BotUseAbility()
    {
        if (!isCooldown && !isUpgradeActive)
        {
            StartCoroutine(ActivateAbilityRoutine());
        }
    }

    IEnumerator ActivateAbilityRoutine()
    {
        isUpgradeActive = true;

        // Časovač pro generování louží
        float timeElapsed = 0f;
        // timeElapsed grows by dropInterval for each drop, so with 4 s and 0.5 s there are 8
        // drops, at 0, 0.5 … 3.5 s.
        while (timeElapsed < activeDuration)
        {
            DropPuddle();
            yield return new WaitForSeconds(dropInterval);
            timeElapsed += dropInterval;
        }

        // Schování a Cooldown
        isUpgradeActive = false;
        isCooldown = true;
        // The cooldown starts only after the last wait, so with the defaults the ability is free
        // again about 14 s after activation.
        cooldownTimer = cooldownDuration;
    }

    void DropPuddle()
    {
        if (puddlePrefab != null && dropPoint != null)
        {
            // 🔥 Náklon X a Z podle prefabu, natočení Y podle auta
            float rX = puddlePrefab.transform.eulerAngles.x;
            // Only the yaw follows the car; the X and Z tilt are kept from the prefab asset, so a
            // puddle laid flat by its rotation stays flat.
            float rY = dropPoint.eulerAngles.y;
            float rZ = puddlePrefab.transform.eulerAngles.z;

            // Rotujeme čistě na kolmé ose!
            Quaternion puddleRotation = Quaternion.Euler(rX,rY, rZ);

            // Instanciace louže na pozici dropPointu, po puddleLifetime zmizí
            GameObject puddle = Instantiate(puddlePrefab, dropPoint.position, puddleRotation);
            // Each puddle is removed puddleLifetime seconds after it is dropped, regardless of
            // this routine.
            Destroy(puddle, puddleLifetime);
        }
    }
    void UpdateVisuals(bool turnOn)
    {
        if (wheelSpikes == null) return;

        // Projdeme pole ostnů a zapneme je nebo vypneme
        foreach (GameObject spike in wheelSpikes)
        {
            if (spike != null)
            {
                spike.SetActive(turnOn);
            }
        }
    }
}
