using TMPro;
using UnityEngine;
/// <summary>
/// Placed on a checkpoint or finish collider; it reports crossings to the StartManager and stores
/// respawn points.
/// </summary>
public class TrackTrigger : MonoBehaviour
{
    public enum TriggerType { Checkpoint, FinishLine }

    public int checkpointIndex = 1;
    public TriggerType type;

    private void OnTriggerEnter(Collider other)
    {
        // Najde skript jezdce i na rodičovském objektu
        Player racer = other.GetComponentInParent<Player>();

        //Potvrzení projetí 
        if (racer != null)
        {
            // Looked up on every crossing rather than cached; the first StartManager in the scene
            // is used.
            StartManager manager = Object.FindFirstObjectByType<StartManager>();

            if (manager != null)
            {
                // Předá průjezd manageru pro hráče i boty
                manager.OnRacerCrossed(racer, type, checkpointIndex);
            }
        }

        // Uloží bod respawnu pro hráče i boty
        if (other.CompareTag("Player") || other.CompareTag("Bot"))
        {
            // The respawn point is set on any Player or Bot tagged collider, even for a checkpoint
            // that is out of order.
            Reset r = other.GetComponent<Reset>();
            if (r != null)
            {
                r.SetRespawnPoint(transform.position, transform.rotation);
            }
        }
    }

}
