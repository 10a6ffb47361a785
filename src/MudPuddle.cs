using UnityEngine;
using System.Collections;

/// <summary>
/// Puddle that caps the horizontal speed of any rigidbody inside its trigger, fading in when
/// enabled and fading out before it deactivates itself.
/// </summary>
public class MudPuddle : MonoBehaviour
{
    [Header("Fyzika Bahna")]
    [Tooltip("Maximální rychlost, kterou auto může v bahně jet. (Např. 2 = auto skoro stojí, ale vyhrabe se)")]
    public float maxMudSpeed = 2f;
    
    [Tooltip("Jak rychle auto do této bahenní rychlosti spadne. (10 = okamžitý náraz, 2 = plynulejší zpomalení)")]
    public float mudBrakingForce = 15f;

    [Header("Vizuál")]
    [Tooltip("Za kolik vteřin se kaluž plynule objeví / zmizí.")]
    public float fadeDuration = 3f;

    private Material puddleMaterial;
    private Color originalColor;

    private void Awake()
    {
        // Najdi vykreslování a naklonuj materiál, aby se nepřepisoval asset globálně
        Renderer rend = GetComponent<Renderer>();
        if (rend != null)
        {
            // Renderer.material returns a per-renderer copy, so fading one puddle leaves other
            // puddles and the shared asset unchanged.
            puddleMaterial = rend.material; 
            
            // Univerzální hledání barvy (funguje pro Standard shader i URP Lit shader)
            if (puddleMaterial.HasProperty("_BaseColor"))
            {
                // URP Lit stores its tint in _BaseColor, so it is checked before the older _Color
                // property.
                originalColor = puddleMaterial.GetColor("_BaseColor");
            }
            else if (puddleMaterial.HasProperty("_Color"))
            {
                originalColor = puddleMaterial.color;
            }
        }
    }

    /// <summary>
    /// Runs on every re-enable, which lets a pooled puddle that was switched off by its fade-out
    /// come back with a working collider.
    /// </summary>
    private void OnEnable()
    {
        // ZAPNOUT FYZIKU: Aby na začátek náhodou nenastříkl někoho, kdo už bahno objel
        Collider col = GetComponent<Collider>();
        if (col != null) col.enabled = true;

        // Zahájení plynulého objevení (Fade In)
        if (puddleMaterial != null)
        {
            // Stops a fade-out still running from an earlier use, which would otherwise deactivate
            // the puddle midway through the fade-in.
            StopAllCoroutines();
            StartCoroutine(FadeInRoutine());
        }
    }

    private IEnumerator FadeInRoutine()
    {
        float timeElapsed = 0f;
        Color currentColor = originalColor;
        currentColor.a = 0f; // Startujeme z naprosté průhlednosti

        SetMaterialColor(currentColor);

        // With fadeDuration at zero or below the loop is skipped and the colour jumps straight to
        // full opacity.
        while (timeElapsed < fadeDuration)
        {
            timeElapsed += Time.deltaTime;
            currentColor.a = Mathf.Lerp(0f, originalColor.a, timeElapsed / fadeDuration);
            SetMaterialColor(currentColor);
            yield return null; // Počká na další snímek
        }

        // Sets the exact alpha, because the final Lerp step may stop short of or overshoot the
        // original value.
        SetMaterialColor(originalColor); 
    }

    /// <summary>
    /// Requires a material; with no renderer, puddleMaterial stays null and the fade-out throws.
    /// </summary>
    public void StartFadeOut()
    {
        StopAllCoroutines();
        StartCoroutine(FadeOutRoutine());
    }

    private IEnumerator FadeOutRoutine()
    {
        float timeElapsed = 0f;
        // Získáme aktuální barvu pro plynulý přechod na nulu
        Color currentColor = originalColor;
        // Starts from the current alpha rather than the original, so a fade-out that interrupts a
        // fade-in does not jump to full opacity.
        if (puddleMaterial.HasProperty("_BaseColor")) currentColor = puddleMaterial.GetColor("_BaseColor");
        else if (puddleMaterial.HasProperty("_Color")) currentColor = puddleMaterial.color;

        // VYPNOUT FYZIKU: Hned jak spustíme vizuální zmizení, auta už kaluží neprojíždějí!
        Collider col = GetComponent<Collider>();
        // The collider is turned off before the fade so cars are no longer slowed by a puddle that
        // is only fading visually.
        if (col != null) col.enabled = false;

        while (timeElapsed < fadeDuration)
        {
            timeElapsed += Time.deltaTime;
            Color fadedColor = currentColor;
            // Lerps from the fixed starting alpha, so with a duration of 3 s the alpha is halfway
            // after 1.5 s.
            fadedColor.a = Mathf.Lerp(currentColor.a, 0f, timeElapsed / fadeDuration);
            SetMaterialColor(fadedColor);
            yield return null;
        }

        // Úplně ji deaktivujeme na ploše, až je 100% neviditelná
        gameObject.SetActive(false);
    }

    // Pomocná funkce pro obcházení rozdílů mezi Standard a URP shaderem
    private void SetMaterialColor(Color color)
    {
        if (puddleMaterial.HasProperty("_BaseColor")) puddleMaterial.SetColor("_BaseColor", color);
        else if (puddleMaterial.HasProperty("_Color")) puddleMaterial.color = color;
    }

    /// <summary>
    /// Runs once per physics step for each rigidbody in the trigger, so the braking accumulates
    /// across fixed steps.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        Rigidbody rb = other.attachedRigidbody;
        
        if (rb == null) return;

        // 🔥 IGNORACE HRÁČE S UPGRADEM POKUD UPGRADE AUTU AKTIVNÍ
        Upgrade_Jesterka jesterka = rb.GetComponent<Upgrade_Jesterka>();
        // Cars holding the Jesterka upgrade are unaffected, even when that upgrade's ability is
        // not active.
        if (jesterka != null && jesterka.hasUpgrade)
        {
            return; // chrání auto
        }

        // Sledujeme přesně to, jak rychle se auto hýbe vodorovně do stran a dopředu
        Vector3 horizontalVelocity = new Vector3(rb.linearVelocity.x, 0f, rb.linearVelocity.z);

        // Pokud auto v bahně jede rychleji, než je povoleno...
        if (horizontalVelocity.magnitude > maxMudSpeed)
        {
            // Keeps the direction of travel and only shortens the vector to maxMudSpeed.
            Vector3 targetVelocity = horizontalVelocity.normalized * maxMudSpeed;
            
            // ...postupně nutíme fyzikální motor, aby snížil rychlost na maxMudSpeed
            horizontalVelocity = Vector3.Lerp(horizontalVelocity, targetVelocity, Time.fixedDeltaTime * mudBrakingForce);

            // Zápis upravené rychlosti zpátky do Rigidbody (Y hodnota zůstane beze změny kvůli gravitaci)
            rb.linearVelocity = new Vector3(horizontalVelocity.x, rb.linearVelocity.y, horizontalVelocity.z);

            // A Player kart keeps its speed in current_speed, which replaces the velocity every step.
            Player car = rb.GetComponent<Player>();
            if (car != null) car.current_speed = horizontalVelocity.magnitude * Mathf.Sign(car.current_speed);
        }
    }
}
