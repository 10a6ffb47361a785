/*
 * Runs a race clock face. Once StartClock zeroes the counter and sets it running, each frame adds
 * the frame time, turns the seconds and minutes hands from that total, sets the laps hand from the
 * player's lap and spins the gears. GetFormattedTime turns the same total into finish-time text.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalogClock : MonoBehaviour
{
    [Header("Propojení")]
    public StartManager raceManager;

    [Header("UI Ručičky")]
    public RectTransform minutesHand;
    public RectTransform secondsHand;
    public RectTransform lapsHand;

    [Header("Mechanika (Ozubená kola)")]

    [Tooltip("Přetáhni sem všechna ozubená kola. Skript je bude automaticky točit proti sobě!")]
    public RectTransform[] gears;
    public float gearSpeed = 30f;

    // 'public', aby je viděly ostatní skripty
    public bool isRunning;
    private float localTime; // Místní čas

    void Update()
    {
        if (raceManager == null)
        {
            return;
        }

        if (!isRunning)
        {
            return;
        }

        // Time only accumulates while running, so the counter and the hands stay still until
        // StartClock is called.
        localTime += Time.deltaTime;

        // Ručička točí 6 stupňů za sekundu
        float secondsAngle = -localTime * 6f;
        if (secondsHand != null) secondsHand.localRotation = Quaternion.Euler(0, 0, secondsAngle);

        // Minutová 12krát pomaleji
        float minutesAngle = -localTime * 0.5f;
        if (minutesHand != null) minutesHand.localRotation = Quaternion.Euler(0, 0, minutesAngle);

        // Ručička točí 120 stupňů za kolo
        if (raceManager != null && raceManager.playerScript != null)
        {
            // Lap 1 gives 0 degrees, lap 2 gives -120 and lap 3 gives -240.
            float lapsAngle = -(raceManager.playerScript.currentLap - 1) * 120f;
            if (lapsHand != null) lapsHand.localRotation = Quaternion.Euler(0, 0, lapsAngle);
        }

        // Ozubená kola
        // Sudé kolo točí doleva, liché doprava.
        for (int i = 0; i < gears.Length; i++)
        {
            if (gears[i] != null)
            {
                // Even indexes turn at +gearSpeed and odd ones at -gearSpeed degrees per second,
                // so neighbouring gears turn against each other.
                float dir = (i % 2 == 0) ? 1f : -1f;
                gears[i].Rotate(0, 0, gearSpeed * dir * Time.deltaTime);
            }
        }
    }

    public void StartClock()
    {
        localTime = 0f;
        isRunning = true;
    }

    // Formátovaný čas pro tabulku výsledků
    public string GetFormattedTime()
    {
        int m = Mathf.FloorToInt(localTime / 60);
        int s = Mathf.FloorToInt(localTime % 60);
        // This is hundredths of a second: 83.456 s gives 1, 23 and 45, so the text is 01:23.45.
        int ms = Mathf.FloorToInt((localTime * 100) % 100);
        return $"{m:00}:{s:00}.{ms:00}";
    }
}
