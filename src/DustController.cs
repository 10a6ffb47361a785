/*
 * Switches the wheel dust particles on only while the car moves fast over a collider with the dirt
 * tag. Each frame a downward ray from raycastOrigin probes the track layers, and the result turns
 * every assigned particle system on or off together.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class DustController : MonoBehaviour
{
    [Header("Particle Systémy (Přetáhni sem oba prachy z kol)")]
    public ParticleSystem[] dustSystems;
    
    [Header("Tag pro hlínu")]
    public string dirtTag = "Ground_Dirt";
    [Header("Detekce povrchu")]
    public LayerMask trackLayer;
    public float raycastDistance = 1.5f;
    public float minSpeedForDust = 5f;
    
    [Tooltip("Vytvoř prázdný objekt pod autem a přetáhni ho sem. Odtud poletí laser dolů.")]
    public Transform raycastOrigin; 

    private Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Dust starts off until the first Update finds dirt below.
        SetDustEmission(false);
    }

    void Update()
    {
        float speed = rb.linearVelocity.magnitude;
        bool isDirtBelow = false;

        // Startovní bod raycastu (bez raycastOrigin kousek nad středem auta)
        Vector3 rayStart = raycastOrigin != null ? raycastOrigin.position : (transform.position + Vector3.up * 0.5f);
        
        // Vizuální paprsek (ve Scéně bude vidět červená čára)
        Debug.DrawRay(rayStart, Vector3.down * raycastDistance, Color.red);

        RaycastHit hit;
        if (Physics.Raycast(rayStart, Vector3.down, out hit, raycastDistance, trackLayer))
        {
            // A hit on the track layer without the dirt tag, or at speed at or below
            // minSpeedForDust, leaves the dust off.
            if (hit.collider.CompareTag(dirtTag) && speed > minSpeedForDust)
            {
                isDirtBelow = true;
            }
        }

        SetDustEmission(isDirtBelow);
    }

    private void SetDustEmission(bool emit)
    {
        foreach (var ps in dustSystems)
        {
            if (ps != null)
            {
                var emission = ps.emission;
                // Emission is written only when its state actually changes.
                if (emission.enabled != emit)
                {
                    emission.enabled = emit;
                }
            }
        }
    }
}
