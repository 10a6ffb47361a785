using UnityEngine;

public class FinishLine : MonoBehaviour
{
    public StartManager startManager;

    /// <summary>
    /// Counts every Player-tagged entry with no checkpoint check, so reversing through it also adds
    /// a lap.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        // Zkontroluje, jestli collider, který prošel zeď, je hráč
        if (other.CompareTag("Player"))
        {
            startManager.currentLap++;
            Debug.Log($"<color=white>[ZÁVOD] Kolo dokončeno! Aktuální kolo: {startManager.currentLap}</color>");
        }
    }
}
