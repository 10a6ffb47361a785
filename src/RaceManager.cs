using UnityEngine;
using TMPro; // Nutné pro používání UI textů z Canvasu (TextMeshPro)

public class RaceManager : MonoBehaviour
{
    [Header("Nastavení Závodu")]
    public int totalLaps = 3; 
    [Tooltip("Kolik checkpointů je na trati? (Aby hráč nešvindloval couváním)")]
    public int totalCheckpoints = 1; 

    [Header("UI Texty (Přetáhni z Canvasu)")]
    public TextMeshProUGUI speedText;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI lapText;

    public CaveUpgradeManager caveManager; // Referenční paměť na jeskyni

    /// <summary>
    /// Expects a Player on the same object; without it the speed text stays unchanged.
    /// </summary>
    private Player playerScript;
    private int checkpointsPassed = 0;
    public int currentLap = 1;
    public float raceTime = 0f;
    private bool raceFinished = false;

    void Start()
    {
        playerScript = GetComponent<Player>();
    }

    void Update()
    {
        // Čas závodu běží jen do dojetí do cíle
        if (!raceFinished)
        {
            raceTime += Time.deltaTime;
        }

        UpdateUI();
    }

    void UpdateUI()
    {
        // 1. Rychlost
        if (speedText != null && playerScript != null)
        {
            // Shows the raw internal speed rounded, not a converted value.
            int speedKMH = Mathf.RoundToInt(Mathf.Abs(playerScript.current_speed));
            speedText.text = speedKMH.ToString() + " km/h";
        }

        // 2. Čas
        if (timeText != null)
        {
            int minutes = Mathf.FloorToInt(raceTime / 60F);
            int seconds = Mathf.FloorToInt(raceTime - minutes * 60);
            // 65.4321 s shows as 01:05:432; note the separator before the milliseconds is a colon.
            int milliseconds = Mathf.FloorToInt((raceTime * 1000) % 1000);
            timeText.text = string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, milliseconds);
        }

        // 3. Kolo
        if (lapText != null)
        {
            if (raceFinished)
                lapText.text = "CÍL!";
            else
                lapText.text = "Kolo: " + currentLap.ToString() + " / " + totalLaps.ToString();
        }
    }

    // Volá se při průjezdu checkpointem
    public void HitCheckpoint(int checkpointIndex)
    {
        // Hráč projede checkpointy jen tehdy, pokud šel vpřed správně
        if (checkpointIndex == checkpointsPassed + 1)
        {
            checkpointsPassed++;
            Debug.Log("Checkpoint " + checkpointIndex + " projet!");
        }
    }

    public void HitFinishLine()
    {
        // Aby nešel švindl, závodník musí nejprve projet všechny checkpointy.
        if (checkpointsPassed >= totalCheckpoints)
        {
            if (currentLap < totalLaps)
            {
                    currentLap++;
                    checkpointsPassed = 0; // Reset kontrol pro další kolo
                    if (caveManager != null) caveManager.RollNewUpgrades();
                    Debug.Log("Nové kolo! Kolo: " + currentLap);
            }
            else
            {
                // Závod končí
                raceFinished = true;
                Debug.Log("Závod dokončen!");
            }
        }
    }
}
