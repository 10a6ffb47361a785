/*
 * A cave pickup trigger. When an object tagged Player or Bot enters and no cooldown is running, it
 * reads the upgrade for its side from the linked manager, leaves only the matching upgrade
 * component switched on, plays the pickup effects, then shrinks and regrows its model. isCooldown
 * stays set for the whole of PickupRoutine, which blocks further pickups until the model is back.
 */
using System.Collections;
using UnityEngine;

public class UpgradePicker : MonoBehaviour
{
    [Header("Propojení")]
    public CaveUpgradeManager upgradeManager;
    public bool isLeftCave; 
    
    [Header("Vizuál a Efekty")]
    [Tooltip("Sem přetáhni 3D model toho upgradu, aby mohl zmizet. Musí to být Transform!")]
    public Transform visualModel; 
    [Tooltip("(Volitelné) Můžeš sem přidat Particle System (jiskry), který vybouchne při sebrání.")]
    public ParticleSystem pickupParticles; 
    [Tooltip("Sem přetáhni Audio Source, který přehraje zvuk sebrání!")]
    public AudioSource pickupSound;

    private bool isCooldown = false;
    private Vector3 originalScale;

    void Start()
    {
        // Captured once so that the regrow returns the model to its size in the scene.
        if (visualModel != null) originalScale = visualModel.localScale;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") || other.CompareTag("Bot"))
        {
            // With the default rates the cooldown lasts about 0.08 s of shrinking, 3 s of waiting
            // and 0.2 s of regrowing.
            if (!isCooldown)
            {
                // 1. Zjistíme, jaký upgrade je v této jeskyni
                UpgradeType upgradeToGive = isLeftCave ? upgradeManager.leftCaveUpgrade : upgradeManager.rightCaveUpgrade;

                // 2. Dáme hráči ten upgrade
                ApplyUpgradeToPlayer(other.gameObject, upgradeToGive);

                // 3. Efekty sebrání (Exploze jisker + Zvuk)
                if (pickupParticles != null) pickupParticles.Play(); // Zapne explozi jisker
                if (pickupSound != null) pickupSound.Play();         // Puknutí

                // 4. Spusť animaci mizení z herní plochy
                StartCoroutine(PickupRoutine());
            }
        }
    }

    /// <summary>
    /// Looks only for upgrade components already on the car and adds none, so a car without the
    /// matching component ends up with nothing switched on. Each component found is reset first,
    /// which also clears a running cooldown.
    /// </summary>
    void ApplyUpgradeToPlayer(GameObject playerObj, UpgradeType newUpgrade)
    {
        Upgrade_Jesterka lizard = playerObj.GetComponent<Upgrade_Jesterka>();
        Upgrade_Chrt hound = playerObj.GetComponent<Upgrade_Chrt>();
        Upgrade_Kanec boar = playerObj.GetComponent<Upgrade_Kanec>();

        // Nejdřív vypneme všechny dosavadní upgrady
        if (lizard != null)
        {
            lizard.hasUpgrade = false;
            lizard.isUpgradeActive = false;
            lizard.isCooldown = false;
            // Stopping the coroutines ends an ability mid-way, so the routine's closing step that
            // starts the cooldown never runs.
            lizard.StopAllCoroutines(); // Zastaví běžící schopnost (kaluže)
        }
        if (hound != null)
        {
            hound.hasUpgrade = false;
            hound.isUpgradeActive = false;
            hound.isCooldown = false;
            hound.StopAllCoroutines();
        }
        if (boar != null)
        {
            boar.hasUpgrade = false;
            boar.isUpgradeActive = false;
            boar.isCooldown = false;
        }

        // Pak zapneme ten nový
        switch (newUpgrade)
        {
            // Only one flag is set back to true; any other type leaves all three off.
            case UpgradeType.Lizard:
                if (lizard != null) lizard.hasUpgrade = true;
                break;
            case UpgradeType.Hound:
                if (hound != null) hound.hasUpgrade = true;
                break;
            case UpgradeType.Boar:
                if (boar != null) boar.hasUpgrade = true;
                break;
        }
    }

    IEnumerator PickupRoutine()
    {
        isCooldown = true;

        // ───── 1. MIZENÍ Z HRY (Zmenšení na 0)
        if (visualModel != null)
        {
            float t = 0f;
            while (t < 1f)
            {
                // At 12 per second, t passes 1 after about five frames at 60 fps, and Lerp clamps
                // t, so any overshoot still ends at zero scale.
                t += Time.deltaTime * 12f; // Animace mizení je svižná
                visualModel.localScale = Vector3.Lerp(originalScale, Vector3.zero, t);
                yield return null;
            }
            visualModel.gameObject.SetActive(false);
        }

        // ───── 2. PAUZA (3s čekání)
        yield return new WaitForSeconds(3f);

        // ───── 3. POMALÝ NÁVRAT
        if (visualModel != null)
        {
            visualModel.gameObject.SetActive(true);
            float t = 0f;
            while (t < 1f)
            {
                // At 5 per second the regrow takes about 0.2 s. Progress follows smoothstep, so t
                // = 0.25 gives 0.15625 and t = 0.5 gives 0.5.
                t += Time.deltaTime * 5f; // Pomalý návrat upgradu
                
                // Smoothstep pro hezký, pomalý začátek a konec vynoření
                float progress = t * t * (3f - 2f * t);
                
                visualModel.localScale = Vector3.Lerp(Vector3.zero, originalScale, progress);
                yield return null;
            }
            // The exact size is set here because smoothstep is not clamped past t = 1: for
            // example, t = 1.1 gives 0.968, which would leave the model slightly small.
            visualModel.localScale = originalScale;
        }

        isCooldown = false;
    }
}
