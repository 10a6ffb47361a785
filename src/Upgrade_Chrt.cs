/*
 * Adds a timed speed ability to a car. While hasUpgrade is set, a key press, or BotUseAbility for
 * bots, runs a routine that keeps the ability active for activeDuration and then starts a
 * cooldown. Update scales the Player's speed and turn values from those captured in Start while
 * the ability is active, and eases them back otherwise. Losing the upgrade hides the visuals,
 * resets the cooldown image and restores the captured values at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Upgrade_Chrt : MonoBehaviour
{
    // ───── STAV UPGRADU, kdyz se sebere, tak se hasUpgrade nastavi na TRUE
    [Header("Stav Upgradu")]
    [Tooltip("Zaškrtne se, když hráč získá zvíře v jeskyni.")]
    public bool hasUpgrade = false;

    [Header("Nastavení Schopnosti")]
    public float activeDuration = 3.0f;
    public float cooldownDuration = 10.0f;
    public KeyCode activationKey = KeyCode.E;

    [Header("Chrt (Balanc)")]
    public float speedMultiplier = 1.4f;
    public float turnMultiplier = 0.5f;

    [Header("UI a Vizuály")]
    public GameObject[] houndVisuals;

    [Tooltip("Přetáhni sem obrázek z UI (musí mít Image Type: Filled)")]
    public Image cooldownImage;

    // ───── PROMENNE PRO KODOVANI

    public bool isUpgradeActive = false;
    public bool isCooldown = false;
    public float cooldownTimer = 0.0f;

    public Player playerScript;
    
    private float originalMaxSpeed;
    private float originalBoostSpeed;
    private float originalTurnSpeed;
    private float originalDriftTurnSpeed;

    private bool visualsUpdated = false;

    // ───── START()
    void Start()
    {
        // The originals are read once, here, so they must be the car's base values at this moment;
        // values already changed by another script would become the new base.
        if (playerScript == null) playerScript = GetComponent<Player>();

        if (playerScript != null)
        {
            originalMaxSpeed = playerScript.desiredMaxSpeed;
            originalBoostSpeed = playerScript.boost_speed;
            originalTurnSpeed = playerScript.turn_speed;
            originalDriftTurnSpeed = playerScript.drift_turn_speed;
        }
    }

    // ───── UPDATE()
    void Update()
    {
        // Logika pro VIZUAL
        if (hasUpgrade && !visualsUpdated)
        {
            UpdateVisuals(true);
            // The flag makes the visuals switch only when hasUpgrade changes, not on every frame.
            visualsUpdated = true;
        }
        else if (!hasUpgrade && visualsUpdated)
        {
            UpdateVisuals(false);
            visualsUpdated = false;
            
            // Pojistka resetující UI cooldownu po odebrání upgradu
            if (cooldownImage != null)
            {
                cooldownImage.fillAmount = 0f;
                cooldownImage.gameObject.SetActive(false);
            }

            // Upgrade odebrán i během schopnosti: motor se vrátí na původní hodnoty
            if (playerScript != null)
            {
                playerScript.desiredMaxSpeed = originalMaxSpeed;
                playerScript.boost_speed = originalBoostSpeed;
                playerScript.turn_speed = originalTurnSpeed;
                playerScript.drift_turn_speed = originalDriftTurnSpeed;
            }
        }

        // Without the upgrade nothing more is eased; the values were put back when it was lost.
        if (!hasUpgrade) return;

        // CD
        if (isCooldown)
        {
            // Counts down only while hasUpgrade is set, because Update returns earlier otherwise.
            cooldownTimer -= Time.deltaTime;
            if (cooldownTimer <= 0f)
            {
                isCooldown = false;
            }
        }

        if (playerScript != null && !playerScript.isBot && Input.GetKeyDown(activationKey) && !isCooldown && !isUpgradeActive)
        {
            StartCoroutine(ActivateAbilityRoutine());
        }

        // AKTIAVCE ABILITCE A TWEAKY
        if (isUpgradeActive)
        {
            // Set directly on every frame: with the defaults, a max speed of 20 becomes 28 and a
            // turn speed of 100 becomes 50.
            playerScript.desiredMaxSpeed = originalMaxSpeed * speedMultiplier;
            playerScript.boost_speed = originalBoostSpeed * speedMultiplier;
            playerScript.turn_speed = originalTurnSpeed * turnMultiplier;
            playerScript.drift_turn_speed = originalDriftTurnSpeed * turnMultiplier;
        }
        else
        {
            // Each frame closes 5 × deltaTime of the remaining gap, about 8% at 60 fps, so the car
            // returns to its normal values gradually after the ability ends.
            playerScript.desiredMaxSpeed = Mathf.Lerp(playerScript.desiredMaxSpeed, originalMaxSpeed, 5f * Time.deltaTime);
            playerScript.boost_speed = Mathf.Lerp(playerScript.boost_speed, originalBoostSpeed, 5f * Time.deltaTime);
            playerScript.turn_speed = Mathf.Lerp(playerScript.turn_speed, originalTurnSpeed, 5f * Time.deltaTime);
            playerScript.drift_turn_speed = Mathf.Lerp(playerScript.drift_turn_speed, originalDriftTurnSpeed, 5f * Time.deltaTime);
        }
    }


    public void BotUseAbility()
    {
        // Bots call this instead of going through the key check, and it starts the same routine.
        if (!isCooldown && !isUpgradeActive)
        {
            StartCoroutine(ActivateAbilityRoutine());
        }
    }

    IEnumerator ActivateAbilityRoutine()
    {
        // The cooldown starts only after activeDuration has passed, so with the defaults the next
        // activation is possible 13 s after the previous one.
        isUpgradeActive = true;
        yield return new WaitForSeconds(activeDuration);
        isUpgradeActive = false;
        isCooldown = true;
        cooldownTimer = cooldownDuration;
    }

    void UpdateVisuals(bool turnOn)
    {
        if (houndVisuals == null) return;

        foreach (GameObject part in houndVisuals)
        {
            if (part != null)
            {
                part.SetActive(turnOn);
            }
        }
    }
}
