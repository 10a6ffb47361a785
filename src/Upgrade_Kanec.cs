using System.Collections;
using UnityEngine;

/// <summary>
/// Boar upgrade: a forward dash when activated, and a passive stun on any car it collides with
/// while the upgrade is held.
/// </summary>
public class Upgrade_Kanec : MonoBehaviour
{
    [Header("Stav Upgradu")]
    public bool hasUpgrade = false;

    [Header("Aktivní Schopnost (Boost/Bodnutí)")]
    [Tooltip("Doba trvání toho rychlého výstřelu (ideálně třeba 0.3 až 0.5)")]
    public float activeDuration = 2f;
    public float cooldownDuration = 12f; 
    public KeyCode activationKey = KeyCode.E; 

    [Tooltip("Síla toho krátkého výstřelu vpřed! (Zkus hodnoty kolem 30-50)")]
    public float ramDashForce = 60f;

    [Header("Pasivní Schopnost (Knockout)")]
    [Tooltip("Na jak dlouho vteřin se auto, do kterého narazíš, úplně zastaví?")]
    public float stunDuration = 1.5f;

    [Header("UI a Vizuály")]
    public GameObject[] boarVisuals; // Vizuální kly pro Kance

    public bool isUpgradeActive = false;
    public bool isCooldown = false;
    public float cooldownTimer = 0f;

    [Header("Propojení")]
    public Player playerScript; // Reference na motor tvého auta

    private bool visualsUpdated = false;
    private Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();

        // Automatické najití reference na motor, pokud jsme ji náhodou nepřetáhli v Inspektoru
        if (playerScript == null) playerScript = GetComponent<Player>();
    }

    void Update()
    {
        // Logika vizuálu
        if (hasUpgrade && !visualsUpdated)
        {
            UpdateVisuals(true); 
            visualsUpdated = true;
        }
        else if (!hasUpgrade && visualsUpdated)
        {
            UpdateVisuals(false);
            visualsUpdated = false;
        }

        if (!hasUpgrade) return;

        // Odpočet Cooldownu
        if (isCooldown)
        {
            cooldownTimer -= Time.deltaTime;
            if (cooldownTimer <= 0f)
            {
                isCooldown = false;
            }
        }

        // Vstup
        if (Input.GetKeyDown(activationKey) && !isUpgradeActive && !isCooldown && !playerScript.isBot)
        {
            StartCoroutine(ActivateAbilityRoutine());
        }
    }

    // FUNKCE: Tuhle metodu bude umět volat Bot (BotBrain), aby se Kanec rozhodl vystřelit sám
    public void BotUseAbility()
    {
        if (hasUpgrade && !isUpgradeActive && !isCooldown)
        {
            StartCoroutine(ActivateAbilityRoutine());
        }
    }

    void UpdateVisuals(bool isActive)
    {
        // boarVisuals must be assigned; a null array throws here, unlike the other upgrades.
        foreach (GameObject visual in boarVisuals)
        {
            if (visual != null)
            {
                visual.SetActive(isActive);
            }
        }
    }

    // FUNKCE: Skutečné spuštění boostu
    IEnumerator ActivateAbilityRoutine()
    {
        isUpgradeActive = true;

        // Šlápni na to vpřed!
        if (rb != null)
        {
            // VelocityChange ignores mass, so every car gains the same 60 units per second
            // regardless of how heavy it is.
            rb.AddForce(transform.forward * ramDashForce, ForceMode.VelocityChange);
        }

        // Počkej tu krátkou dobu boostu...
        yield return new WaitForSeconds(activeDuration);

        // ...a skonči boost, zapni dlouhý cooldown
        isUpgradeActive = false;
        isCooldown = true;
        cooldownTimer = cooldownDuration;
    }

    // FUNKCE: Detekce přímého nárazu do jiného auta (Stún)
    void OnCollisionEnter(Collision collision)
    {
        // The stun depends only on holding the upgrade, not on the dash being active.
        if (!hasUpgrade) return;

        Player otherPlayer = collision.gameObject.GetComponent<Player>();

        // Pokud do tebe nabourá jiné auto (a není to tvoje právě řídící vozidlo)
        if (otherPlayer != null && otherPlayer != playerScript && otherPlayer.enabled)
        {
            Rigidbody otherRb = collision.gameObject.GetComponent<Rigidbody>();
            StartCoroutine(StunTargetRoutine(otherPlayer, otherRb));
        }
    }

    // FUNKCE: Hodí do klidu protivníkovo auto
    IEnumerator StunTargetRoutine(Player targetPlayer, Rigidbody targetRb)
    {
        // 1. Okamžitě vypneme řízení protivníkovi (uzamkne klávesnici)
        targetPlayer.enabled = false;

        // 2. Vynulujeme mu rychlost a rotaci (instantní zastavení na místě bez pohybu)
        if (targetRb != null)
        {
            targetRb.linearVelocity = Vector3.zero;
            targetRb.angularVelocity = Vector3.zero;
        }

        // 3. Počkáme zvolenou stunDuration
        yield return new WaitForSeconds(stunDuration);

        // 4. Odmrazíme auto protivníka (pokud ještě existuje)
        if (targetPlayer != null)
        {
            targetPlayer.enabled = true;
        }
    }
}
