/*
 * Fires a barrel from the prefab and shoot point stored on the UpgradeManager of the same car when
 * the shoot key is pressed, at most once every 2.5 s and never while the car is knocked out.
 */
using UnityEngine;

public class Upgrade_Drak : MonoBehaviour
{
    public KeyCode shootKey = KeyCode.F;
    private Player p;
    private UpgradeManager manager;
    private float shootCooldown = 0f;

    void Start()
    {
        p = GetComponent<Player>();
        manager = GetComponent<UpgradeManager>();
    }

    void Update()
    {
        if (shootCooldown > 0) shootCooldown -= Time.deltaTime;

        if (Input.GetKeyDown(shootKey) && shootCooldown <= 0 && !p.isKnockedOut)
        {
            Shoot();
        }
    }

    void Shoot()
    {
        // The delay is set before the prefab check, so a press with no prefab still has to wait
        // 2.5 s.
        shootCooldown = 2.5f;

        if (manager.barrelPrefab != null && manager.shootPoint != null)
        {
            // Ošetřeno proti chybě barel.GetComponent vracejícím null
            GameObject barelObj = Instantiate(manager.barrelPrefab, manager.shootPoint.position, manager.shootPoint.rotation);
            Rigidbody barelRb = barelObj.GetComponent<Rigidbody>();

            if (barelRb != null)
            {
                barelRb.linearVelocity = p.GetComponent<Rigidbody>().linearVelocity + (manager.shootPoint.forward * 100f) + (Vector3.up * 8f);
            }

            p.current_speed -= 35f;
        }
    }
}
