/*
 * Eases a car's normal and drift grip toward reduced values while the weather is rain, and back to
 * the values captured in Start otherwise. Bots and cars whose ignoreRainEffects is set keep full
 * grip.
 */
using UnityEngine;

public class WeatherPhysicsHandler : MonoBehaviour
{
    [Header("Propojení")]
    public WeatherManager weatherManager;
    public Player playerScript;

    [Header("Síla Klouzání v Dešti")]
    public float rainNormalGripMultiplier = 0.33f; 
    public float rainDriftGripMultiplier = 0.4f;  

    [Header("Komunikace s Upgrady")]
    [Tooltip("Pokud to jiný skript (např. Ještěrka) zaškrtne, auto v dešti neklouže.")]
    public bool ignoreRainEffects = false; 

    private float originalNormalGrip;
    private float originalDriftGrip;

    void Start()
    {
        if (playerScript == null) playerScript = GetComponent<Player>();
        if (playerScript != null)
        {
            originalNormalGrip = playerScript.normal_grip;
            originalDriftGrip = playerScript.drift_grip;
        }
    }

    void Update()
    {
        if (weatherManager == null || playerScript == null) return;

        float targetNormalGrip = originalNormalGrip;
        float targetDriftGrip = originalDriftGrip;

        // 🔥 DEŠŤOVÁ KLOUZAČKA
        if (weatherManager.currentWeather == WeatherType.Rain && !ignoreRainEffects && !playerScript.isBot)
        {
            // With the defaults, a normal grip of 3 drops to 0.99 and a drift grip of 2 drops to
            // 0.8.
            targetNormalGrip = originalNormalGrip * rainNormalGripMultiplier;
            targetDriftGrip = originalDriftGrip * rainDriftGripMultiplier;
        }

        // Postupné přelití hodnot do Player skriptu (jinak by auto trhaně přestalo klouzat)
        playerScript.normal_grip = Mathf.Lerp(playerScript.normal_grip, targetNormalGrip, 2f * Time.deltaTime);
        // Each frame closes 2 × deltaTime of the gap, about 3% at 60 fps, so the change in grip is
        // spread over a second or more.
        playerScript.drift_grip = Mathf.Lerp(playerScript.drift_grip, targetDriftGrip, 2f * Time.deltaTime);
    }
}
