/*
 * Stores a respawn pose and, when a non-bot car presses resetKey, moves the car back to it and
 * clears its motion. Start records the starting pose, and other code can replace it through
 * SetRespawnPoint.
 */
using UnityEngine;
using UnityEngine.SceneManagement; 

[RequireComponent(typeof(Rigidbody))]
public class Reset : MonoBehaviour
{
    [Header("Nastavení Respawnu")]
    public KeyCode resetKey = KeyCode.R;
    [Tooltip("O kolik metrů nahoru se auto respawne, aby nepropadlo zemí")]
    public float verticalOffset = 1.5f; 
    
    private Vector3 lastRespawnPos;
    private Quaternion lastRespawnRot;
    private Rigidbody rb;
    private Player playerScript;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        playerScript = GetComponent<Player>(); 
        
        SetRespawnPoint(transform.position, transform.rotation);
    }

    void Update()
    {
        if (playerScript != null && !playerScript.isBot && Input.GetKeyDown(resetKey))
        {
            Respawn();
        }
    }

    public void SetRespawnPoint(Vector3 newPos, Quaternion newRot)
    {
        // The lift is added when the point is stored, so a point at y 0 with offset 1.5 respawns
        // at y 1.5.
        lastRespawnPos = newPos + (Vector3.up * verticalOffset);
        lastRespawnRot = newRot;
    }

    public void Respawn()
    {
        transform.position = lastRespawnPos;
        transform.rotation = lastRespawnRot;

        if (rb != null)
        {
            // Zastavíme veškerý pohyb, rotaci i pády
            rb.linearVelocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }

        if (playerScript != null)
        {
            // Player sets the Rigidbody velocity from current_speed, so the car would drive off
            // again without this reset.
            playerScript.current_speed = 0f;
        }
    }

}
