using UnityEngine;

/// <summary>
/// Bird upgrade: applied on start and fully reverted in OnDestroy when the manager swaps upgrades.
/// </summary>
public class Upgrade_Ptak : MonoBehaviour
{
    Player p;
    Rigidbody rb;
    float origMaxSpeed;
    float origAirGravity;

    void Start()
    {
        p = GetComponent<Player>();
        rb = GetComponent<Rigidbody>();

        origMaxSpeed = p.desiredMaxSpeed;
        origAirGravity = p.airGravityMultiplier;

        // The lower top speed and lighter air gravity are the cost and the benefit of gliding.
        p.desiredMaxSpeed -= 5f;
        p.airGravityMultiplier = 0.6f;
        p.current_max_speed = p.desiredMaxSpeed;
    }

    void FixedUpdate()
    {
        if (!p.isGrounded)
        {
            Vector3 v = rb.linearVelocity;

            // Turns airborne velocity toward the car's heading while keeping its horizontal speed and
            // vertical part, letting the car steer in the air.
            Vector3 forwardOnly = p.transform.forward * new Vector3(v.x, 0f, v.z).magnitude;
            forwardOnly.y = v.y;

            rb.linearVelocity = Vector3.Lerp(v, forwardOnly, 2.5f * Time.fixedDeltaTime);
        }
    }

    void OnDestroy()
    {
        if (p != null)
        {
            // Restoring here matters because UpgradeManager removes upgrades with Destroy.
            p.desiredMaxSpeed = origMaxSpeed;
            p.airGravityMultiplier = origAirGravity;
            p.current_max_speed = p.desiredMaxSpeed;
        }
    }
}
