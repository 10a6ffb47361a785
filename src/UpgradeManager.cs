/*
 * Holds one upgrade choice until the car leaves a trigger tagged "2DZone", then attaches it as a
 * component on the same object and destroys the component that the previous upgrade added.
 * SetPendingUpgrade only records the choice, so nothing changes on the car until that exit.
 */
using UnityEngine;
using TMPro; 

public class UpgradeManager : MonoBehaviour
{
    public enum UpgradeType { Nic, Chrt, Jesterka, Kanec, Ptak, Drak }

    [Header("Aktuální stav")]
    public UpgradeType pendingUpgrade = UpgradeType.Nic;
    public UpgradeType activeUpgrade = UpgradeType.Nic;

    [Header("UI a Reference")]
    public TextMeshProUGUI uiUpgradeText; 

    [Header("Pro Draka (Kanon)")]
    public GameObject barrelPrefab;
    public Transform shootPoint;

    private MonoBehaviour currentUpgradeScript;

    public void SetPendingUpgrade(UpgradeType type)
    {
        pendingUpgrade = type;
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("2DZone"))
        {
            if (pendingUpgrade != UpgradeType.Nic)
            {
                ApplyUpgrade(pendingUpgrade);
                // Cleared so that a later exit from the zone does not apply the same upgrade again
                // and destroy the component just added.
                pendingUpgrade = UpgradeType.Nic; 
            }

            Player p = GetComponent<Player>();
            // Runs on every exit from the zone, whether or not an upgrade was pending.
            if (p != null) p.current_speed = p.current_max_speed; 
        }
    }

    void ApplyUpgrade(UpgradeType type)
    {
        // Only the component added by this manager is tracked here, and Destroy takes effect at
        // the end of the frame.
        if (currentUpgradeScript != null) Destroy(currentUpgradeScript);

        activeUpgrade = type;

        if (uiUpgradeText != null)
        {
            uiUpgradeText.text = type.ToString();
        }

        switch (type)
        {
            case UpgradeType.Chrt:
                currentUpgradeScript = gameObject.AddComponent<Upgrade_Chrt>();
                ((Upgrade_Chrt)currentUpgradeScript).hasUpgrade = true;
                break;
            
            case UpgradeType.Jesterka:
                currentUpgradeScript = gameObject.AddComponent<Upgrade_Jesterka>();
                ((Upgrade_Jesterka)currentUpgradeScript).hasUpgrade = true;
                break;
            
            case UpgradeType.Kanec:
                currentUpgradeScript = gameObject.AddComponent<Upgrade_Kanec>();
                ((Upgrade_Kanec)currentUpgradeScript).hasUpgrade = true;
                break;
            
            case UpgradeType.Ptak:
                // Ptak and Drak get no hasUpgrade flag; they act as soon as they are attached.
                currentUpgradeScript = gameObject.AddComponent<Upgrade_Ptak>();
                break;
            
            case UpgradeType.Drak:
                currentUpgradeScript = gameObject.AddComponent<Upgrade_Drak>();
                break;
        }
    }
}
