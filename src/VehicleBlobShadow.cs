/*
 * Keeps a flat shadow visual under a vehicle by casting a ray straight down from castPoint every
 * frame onto the groundMask layers. Start stores the visual's base scale and its renderer's
 * material. Update then places the visual just above the hit point, enlarges it and fades its
 * alpha as the hit distance grows toward maxDistance. When nothing is hit within 100 units, Update
 * hides the visual.
 */
using UnityEngine;

public class VehicleBlobShadow : MonoBehaviour
{
    [Header("Reference")]
    [Tooltip("Samotný 2D objekt stínu (Quad nebo Sprite) pod autem")]
    public Transform shadowVisual;
    [Tooltip("Bod na spodku auta, odkud měříme vzdálenost k zemi (např. mezi koly)")]
    public Transform castPoint;

    [Header("Nastavení Fyziky/Reality")]
    public LayerMask groundMask;
    [Tooltip("Jak vysoko musí auto vyskočit, aby stín úplně zmizel")]
    public float maxDistance = 5f;
    [Tooltip("Minimální průhlednost stínu ve výšce (např. 0.1f)")]
    public float minAlpha = 0.1f;
    [Tooltip("Zabrání blikání stínu (Z-Fighting), když leží na zemi")]
    public float offsetFromGround = 0.05f;

    [Tooltip("Základní velikost stínu, když auto stojí na zemi")]
    private Vector3 originalScale;

    private Material shadowMaterial;

    void Start()
    {
        if (shadowVisual != null)
        {
            // Update adds growth to this stored scale every frame, so any scale set on the visual
            // later at runtime gets overwritten.
            originalScale = shadowVisual.localScale;
            MeshRenderer rend = shadowVisual.GetComponent<MeshRenderer>();
            SpriteRenderer spriteRend = shadowVisual.GetComponent<SpriteRenderer>();
            
            // Reading .material gives this renderer its own material instance, so the alpha
            // changes in Update affect only this shadow. A MeshRenderer is used before a
            // SpriteRenderer.
            if (rend != null) shadowMaterial = rend.material;
            else if (spriteRend != null) shadowMaterial = spriteRend.material;
        }
    }

    void Update()
    {
        // An empty layer mask turns the logic off, and the visual keeps whatever active state it
        // last had.
        if (shadowVisual == null || castPoint == null || groundMask == 0) return;

        RaycastHit hit;
        // The ray reaches 100 units, but the fade stops changing at maxDistance. Between those two
        // heights the shadow stays visible at full growth and minAlpha.
        if (Physics.Raycast(castPoint.position, Vector3.down, out hit, 100f, groundMask))
        {
            shadowVisual.gameObject.SetActive(true);

            // 1. UMÍSTĚNÍ A NATOČENÍ
            shadowVisual.position = hit.point + Vector3.up * offsetFromGround;
            // The hit normal serves as the up hint, and the 90-degree turn about local X points
            // the local Z axis downward. On flat ground this lays a quad flat along the floor.
            shadowVisual.rotation = Quaternion.LookRotation(Vector3.forward, hit.normal);
            shadowVisual.Rotate(90, 0, 0);

            // 2. VÝPOČET ROZSAHU (0 pokud na zemi, 1 pokud je ve výšce maxDISTANCE)
            float heightRatio = Mathf.Clamp01(hit.distance / maxDistance);

            // 3. NATAZENÍ POMOCÍ ZVĚTŠENÍ (Scale)
            // Stín se zvětší až o +2.0f ve všech osách, když auto dosáhne výšky maxDistance
            shadowVisual.localScale = originalScale + (Vector3.one * (heightRatio * 2f));

            // 4. NATAŽENÍ POMOCÍ PRŮHLEDNOSTI (Alpha Fade/Natažení pozadí)
            if (shadowMaterial != null)
            {
                // Example: with maxDistance 5 and a hit 2.5 units down, the ratio is 0.5. Each
                // scale axis grows by 1, and alpha becomes Lerp(1, 0.1, 0.5) = 0.55.
                Color c = shadowMaterial.color;
                // Průsvitnost od 1 (na zemi) do minAlpha (ve výšce maxDistance)
                c.a = Mathf.Lerp(1f, minAlpha, heightRatio); 
                shadowMaterial.color = c;
            }
        }
        else
        {
            shadowVisual.gameObject.SetActive(false);
        }
    }
}
