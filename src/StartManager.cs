using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
/// <summary>
/// Owns race flow: frozen start, countdown, per-racer checkpoint and lap tracking, live player
/// position and the results table.
/// </summary>
public class StartManager : MonoBehaviour
{
    [Header("Závodní Data")]
    public int currentLap = 1;
    public int totalCheckpointsOnTrack = 3;
    /// <summary>
    /// Used only by HitCheckpoint/HitFinishLine, a player-only lap path separate from the per-racer
    /// state in OnRacerCrossed.
    /// </summary>
    private int nextCheckpointToHit = 1;

    [Header("Nastavení Závodu")]
    public int maxLaps = 3;

    [Tooltip("Přetáhni sem postupně objekty Checkpoint 1, 2... a nakonec cíl!")]
    public Transform[] checkpointPositions;

    [Header("UI a Odpočet")]
    public GameObject startScreenPanel;
    public TextMeshProUGUI countdownText;
    public AnalogClock analogClock;
    public TextMeshProUGUI positionText;

    [Header("Propojení")]
    public Player playerScript;

    [Tooltip("Sem přetáhni všechny boty ze scény (jejich skript Player)")]
    public Player[] botScripts;

    public GameAudioManager audioManager;
    public CaveUpgradeManager caveManager;

    private bool canFinishLap = false;
    private bool isCountdownStarted = false;
    /// <summary>
    /// Shared counter across all racers, so the first to finish gets 1, the next 2, and so on.
    /// </summary>
    private int currentFinishPosition = 0; // Kolikátý jezdec dojel do cíle (1., 2., 3., 4.)
    private bool raceFinished = false; // Zamkne závod

    [Header("UI Výsledky")]
    public GameObject resultsPanel; // Celý černý panel
    public TextMeshProUGUI resultsListText; // Ten text, kam se vypíší jména a časy

    void Start()
    {
        if (startScreenPanel != null)
        {
            // Moved to last sibling so it draws on top of the other UI under the same parent.
            startScreenPanel.transform.SetAsLastSibling();
            startScreenPanel.SetActive(true);
        }

        if (countdownText != null)
        {
            // Hidden until the countdown starts so it shows nothing on the start screen.
            countdownText.gameObject.SetActive(false);
        }

        //Zmrazení hráče
        if (playerScript != null) playerScript.enabled = false;

        //Zmrazení VŠECH botů
        foreach (Player b in botScripts)
        {
            // Racers stay disabled until the countdown says GO, so nobody moves early.
            if (b != null) b.enabled = false;
        }
        if (audioManager != null && audioManager.musicSource != null)
        {
            audioManager.musicSource.Stop();
        }
    }
    // Tato funkce je teď klíčem k pořadí pro VŠECHNY
    // Parametr TrackTrigger.TriggerType type odlišuje průjezd checkpointem a cílem
    public void OnRacerCrossed(Player racer, TrackTrigger.TriggerType type, int index)
    {
        //Hráč, který už dojel, se dál nepočítá
        if (raceFinished && !racer.isBot) return;

        if (type == TrackTrigger.TriggerType.Checkpoint)
        {
            //Jezdec dojel CP ve správném pořadí
            if (index == racer.lastCheckpoint + 1)
            {
                racer.lastCheckpoint = index;

                if (!racer.isBot)
                    Debug.Log($"<color=green>Hráč projel CP {index}</color>");
            }
        }
        //== Kontrola projetí cíle, pokud má projeté checkpointy ==//
        else if (type == TrackTrigger.TriggerType.FinishLine)
        {
            // Crossing the finish with missing checkpoints changes nothing, so cutting the track
            // earns no lap.
            if (racer.lastCheckpoint >= totalCheckpointsOnTrack)
            {
                // Uzavře nový kolo ;)
                racer.currentLap++;
                // Reset so the next lap must again start from checkpoint 1.
                racer.lastCheckpoint = 0;

                //Kontrola, jestli jezdec dokončil závod
                if (racer.currentLap > maxLaps)
                {
                    currentFinishPosition++;
                    //Nastaví mu skóre podle pořadí v cíli
                    // 10 milionů mínus 1 milion za každé umístění.
                    // Např. 1. místo:
                    // 10000000 - (1 * 1000000) = 9000000 bodů
                    racer.raceScore = 1e7f - (currentFinishPosition * 1e6f);

                    if (analogClock != null)
                        //Uloží mu přesný čas, jak dojel (pro tabulku)
                        racer.finalRaceTime = analogClock.GetFormattedTime();

                    if (!racer.isBot)
                    {
                        // Pokud je to hráč, ukončí závod a zobrazí výsledky
                        StartCoroutine(FinishRaceRoutine());
                    }
                    else
                    {
                        // Pokud je to bot, rovnou jej zmrazí (už nemusí jezdit)
                        // a v tabulce aktualizuje aktuální vysledky
                        racer.enabled = false;
                        // Bots finishing after the player refresh the open table so their time
                        // appears.
                        if (resultsPanel != null && resultsPanel.activeSelf)
                            UpdateResultsUI();
                    }
                }
                // Nové upgrady v jeskyni se losují jen po kole hráče
                if (!racer.isBot && !raceFinished && caveManager != null)
                    caveManager.RollNewUpgrades();
            }
        }
    }
    void Update()
    {
        // isCountdownStarted makes a second Return press ignored.
        if (!isCountdownStarted && Input.GetKeyDown(KeyCode.Return))
        {
            StartCoroutine(StartRaceSequence());
        }
        // Runs every frame, even before the start, so the position label is always current.
        CalculatePositions();
    }
    void CalculatePositions()
    {
        // Vytvoří pro spolehlivou kontrolu seznam vsech jezdců
        List<Player> allRacers = new List<Player>();
        allRacers.Add(playerScript);
        allRacers.AddRange(botScripts);

        foreach (Player r in allRacers)
        {
            if (r == null) continue;

            // Pokud už jezdec dokončil závod (číslo kola vyšší než cíl), jeho skóre se nesmí měnit.
            // Zastaví se, než přijde k vzorci pro nové kolo.
            if (r.currentLap > maxLaps) continue;

            float distToNext = 0f;
            // lastCheckpoint doubles as the array index of the next target, because checkpoints
            // are numbered from 1 and the array from 0.
            int nextCheckpointIndex = r.lastCheckpoint;

            // Ochrana proti chybějícímu nebo nepřiřazenému checkpointu
            if (checkpointPositions != null && nextCheckpointIndex < checkpointPositions.Length)
            {
                if (checkpointPositions[nextCheckpointIndex] != null)
                {
                    distToNext = Vector3.Distance(r.transform.position, checkpointPositions[nextCheckpointIndex].position);
                }
            }

            // Výpočet: (Kolo * 10000) + (Checkpoint * 1000) - vzdálenost
            r.raceScore = (r.currentLap * 10000f) + (r.lastCheckpoint * 1000f) - distToNext;
        }
        allRacers.RemoveAll(r => r == null);

        // Seřadí jezdce podle skóre od největšího
        allRacers = allRacers.OrderByDescending(r => r.raceScore).ToList();

        // Najde umístění hráče
        int playerRank = allRacers.IndexOf(playerScript) + 1;

        if (positionText != null)
        {
            string sufix = "th";
            if (playerRank == 1) sufix = "st";
            else if (playerRank == 2) sufix = "nd";
            else if (playerRank == 3) sufix = "rd";

            positionText.text = $"{playerRank}{sufix}";
        }

    }
    IEnumerator StartRaceSequence()
    {
        isCountdownStarted = true;

        if (startScreenPanel != null)
        {
            startScreenPanel.SetActive(false);
        }

        if (countdownText != null)
        {
            countdownText.gameObject.SetActive(true);
        }

        // Three one-second beeps: 3, 2, 1.
        for (int i = 3; i > 0; i--)
        {
            if (countdownText != null) countdownText.text = i.ToString();
            if (audioManager != null) audioManager.PlayBeep();
            yield return new WaitForSeconds(1f);
        }


        if (countdownText != null) countdownText.text = "GO!";

        if (audioManager != null)
        {
            audioManager.PlayGo();
            audioManager.PlayMusic();
        }

        // Racers and the clock start in the same frame, so recorded times match when driving
        // starts.
        if (playerScript != null) playerScript.enabled = true;
        foreach (Player bot in botScripts)
        {
            if (bot != null) bot.enabled = true;
        }

        if (analogClock != null)
        {
            analogClock.StartClock();
        }

        // Leaves "GO!" visible for one second before hiding it.
        yield return new WaitForSeconds(1f);
        if (countdownText != null)
        {
            countdownText.gameObject.SetActive(false);
        }
    }

    public void HitCheckpoint(int index)
    {
        if (index == nextCheckpointToHit)
        {
            Debug.Log($"<color=green>Projet CP {index}</color>");
            nextCheckpointToHit++;

            // Finish unlocks only after checkpoints 1..totalCheckpointsOnTrack are hit in
            // sequence.
            if (nextCheckpointToHit > totalCheckpointsOnTrack)
            {
                //Všechny checkpointy projety, cíl se odemyká
                canFinishLap = true;
                Debug.Log("<color=cyan>Můžeš do cíle!</color>");
            }
        }
    }

    public void HitFinishLine()
    {
        if (canFinishLap)
        {
            currentLap++;
            canFinishLap = false;
            nextCheckpointToHit = 1; // Reset pro další kolo
            Debug.Log($"<color=gold>KOLO DOKONČENO! Kolo: {currentLap}</color>");

            if (caveManager != null)
            {
                caveManager.RollNewUpgrades();
            }
        }
        else
        {
            Debug.Log("<color=red>Podvodníku! Nemáš projeté všechny checkpointy.</color>");
        }
    }
    IEnumerator FinishRaceRoutine()
    {

        raceFinished = true; // Zamkne závod

        // Zastaví pohyb hráčova auta
        if (playerScript != null) playerScript.enabled = false;

        // Two seconds pass before the results table covers the screen.
        yield return new WaitForSeconds(2f);

        // Zobrazí panel s výsledky
        if (resultsPanel != null)
        {
            resultsPanel.transform.SetAsLastSibling();
            resultsPanel.SetActive(true);
        }

        UpdateResultsUI();

    }
    public void UpdateResultsUI()
    {
        if (resultsListText != null)
        {
            // The table shows everyone; racers still driving are sorted by live score and show
            // whatever finalRaceTime holds.
            string listText = "";

            // Spojí hráče a botů a seřadí je od toho, 
            // kdo má nejvíc bodů, tak dojel jako první :)
            List<Player> allRacers = new List<Player>();
            allRacers.Add(playerScript);
            allRacers.AddRange(botScripts);
            allRacers.RemoveAll(r => r == null);

            allRacers = allRacers.OrderByDescending(r => r.raceScore).ToList();

            // Složí text do tabulky (pro aktuánlí VÝSLEDKY)
            for (int i = 0; i < allRacers.Count; i++)
            {
                string rName = allRacers[i].playerName;
                string rTime = allRacers[i].finalRaceTime;

                // Formát: 1. Dřevorubec 01:23.45
                // Čas je zarovnaný pomocí značky <pos=70%>
                listText += $"{i + 1}. {rName} <pos=70%>{rTime}\n\n";
            }

            resultsListText.text = listText;
        }
    }

}
