/*
 * Cycles a scene between clear, rain and night weather. Start records the light intensity and the
 * post-exposure as the clear baseline, resets the floor, puddles, skydome and rain effects, then
 * starts WeatherRoulette. After each random wait, WeatherRoulette switches from clear to rain or
 * night with roughly even odds, or from either of those back to clear. ChangeWeather chooses
 * target values, swaps the skydome material when leaving clear and restarts both coroutines.
 * SyncTransitionRoutine eases rotation, light, exposure and floor smoothness over transitionTime,
 * handling puddles first and starting the rain last.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.VFX;

public class WeatherManager : MonoBehaviour
{
    [Header("Aktuální Počasí")]
    public WeatherType currentWeather;

    [Header("3D Koule (Skydome)")]
    public Transform skyObject;
    public MeshRenderer sphereRenderer;

    [Header("Materiály (Dva samostatné)")]
    public Material clearRainMat;
    public Material clearNightMat;

    [Header("Nastavení Rotace")]
    public RotationAxis axisOfRotation; 

    [Header("Vizuály & Mokrá Podlaha")]
    public Light mainLight; 
    [Tooltip("Sem přetáhni déšť od hráče, bota a všechny další, co chceš vypínat/zapínat.")]
    public VisualEffect[] allRainVFX; 
    [Header("Kaluže Bahna")]
    public GameObject[] puddlePatterns; 
    public Material floorMaterial;

    [Header("Zatmavení (Post-Processing Volume)")]
    public Volume globalVolume;
    /// <summary>
    /// Taken from the volume profile in Start. It stays null when the volume or override is
    /// missing, and every exposure step then does nothing.
    /// </summary>
    private ColorAdjustments colorAdjustments; 
    private float originalLightIntensity;
    /// <summary>
    /// Skydome angle in degrees about axisOfRotation, updated every frame of a transition so that
    /// an interrupted transition resumes from the dome's current angle.
    /// </summary>
    private float currentSkyAngle = 0f;
    /// <summary>
    /// Clear-weather exposure, used as the fallback start when colorAdjustments is null.
    /// </summary>
    private float originalExposure;

    [Header("Časování Eventů (vteřiny)")]
    public float minEventDuration = 40f;
    public float maxEventDuration = 80f;
    /// <summary>
    /// Length of each transition in seconds. Rain effects start only after it has elapsed.
    /// </summary>
    public float transitionTime = 5f; 

    void Start()
    {
        currentWeather = WeatherType.Clear;

        if (mainLight != null) originalLightIntensity = mainLight.intensity;

        if (globalVolume != null && globalVolume.profile.TryGet(out colorAdjustments))
        {
            originalExposure = colorAdjustments.postExposure.value;
        }

        // Zero smoothness is the dry floor that the Clear and Night targets also use.
        if (floorMaterial != null && floorMaterial.HasProperty("_Smoothness"))
        {
            floorMaterial.SetFloat("_Smoothness", 0f);
        }

        foreach (GameObject puddle in puddlePatterns)
        {
            if (puddle != null) puddle.SetActive(false);
        }

        currentSkyAngle = 0f; 
        // Zero rotation matches currentSkyAngle and the Clear target angle.
        if (skyObject != null) skyObject.localRotation = Quaternion.Euler(Vector3.zero);

        if (sphereRenderer != null)
        {
            // Zabrání tomu, aby si Unity v editoru uložila ten zlomený materiál
            if (clearNightMat != null) sphereRenderer.sharedMaterial = clearNightMat; 
            // When clearRainMat is assigned the dome ends up with it; otherwise it gets
            // clearNightMat.
            if (clearRainMat != null) sphereRenderer.sharedMaterial = clearRainMat;
            else sphereRenderer.sharedMaterial = clearNightMat; 
        }

        // --- ŘÁDNÝ RESET SHADERU PARTIKULÍ ---
        foreach (VisualEffect rain in allRainVFX)
        {
            if (rain != null)
            {
                // Each effect runs one 0.1-second simulation step and is then stopped, so rain
                // begins the session stopped.
                rain.Play(); 
                rain.Simulate(0.1f, 1); 
                rain.Stop(); 
            }
        }

        StartCoroutine(WeatherRoulette());
    }

    IEnumerator WeatherRoulette()
    {
        while (true) 
        {
            // Float Random.Range can return either bound, so every wait falls within
            // minEventDuration to maxEventDuration inclusive.
            yield return new WaitForSeconds(Random.Range(minEventDuration, maxEventDuration));
            
            // Víš co? Změnil jsem ti to na tvrdé 50/50. Ať je to fér.
            WeatherType nextWeather = (currentWeather == WeatherType.Clear) 
                ? (Random.value > 0.5f ? WeatherType.Rain : WeatherType.Night) 
                : WeatherType.Clear;

            // Keeps the roulette from restarting a transition into the weather already active.
            if (nextWeather != currentWeather)
            {
                ChangeWeather(nextWeather);
            }
        }
    }

    public void ChangeWeather(WeatherType type)
    {
        float targetSkyAngle = 0f;
        float targetIntensity = originalLightIntensity;
        float targetExposure = originalExposure;
        float targetSmoothness = 0f;
        bool desiredRainState = false; 

        // PŘEPÍNÁME MATERIÁL oblohy PŘED začátkem přechodu
        if (currentWeather == WeatherType.Clear)
        {
            // The material changes only when leaving Clear. Returning to Clear keeps the rain or
            // night material while the dome rotates back to 0.
            if (type == WeatherType.Rain && clearRainMat != null) 
                sphereRenderer.sharedMaterial = clearRainMat;
            else if (type == WeatherType.Night && clearNightMat != null) 
                sphereRenderer.sharedMaterial = clearNightMat;
        }

        switch (type)
        {
            case WeatherType.Rain:
                targetSkyAngle = 180f; 
                // Relative dimming: a baseline of 1.5 gives 0.9. Night below uses an absolute
                // 0.05.
                targetIntensity = originalLightIntensity * 0.6f; 
                targetExposure = -0.5f;
                targetSmoothness = 0.8f;
                desiredRainState = true; 
                break;
                
            // Leaves desiredRainState false, so entering Night stops the rain and fades any
            // puddles.
            case WeatherType.Night:
                targetSkyAngle = 180f;      
                targetIntensity = 0.05f;    
                targetExposure = -2.5f; // Zatmavení na -2.5
                targetSmoothness = 0.0f;    
                break;
                
            case WeatherType.Clear:
                targetSkyAngle = 0f;         
                targetIntensity = originalLightIntensity; 
                targetExposure = originalExposure;
                targetSmoothness = 0f;      
                break;
        }

        // A cut-short transition hands over smoothly because the new routine reads live values as
        // its start. Stopping also kills the roulette, so it is restarted, which begins a fresh
        // random wait.
        StopAllCoroutines();
        StartCoroutine(SyncTransitionRoutine(targetSkyAngle, targetIntensity, targetExposure, targetSmoothness, desiredRainState));
        StartCoroutine(WeatherRoulette());
        
        // Assigned last because the material check above needs the previous weather.
        currentWeather = type;
    }

    IEnumerator SyncTransitionRoutine(float targetRot, float targetInt, float targetExposure, float targetSmoothness, bool actRain)
    {
        float timeElapsed = 0f;
        float startAngle = currentSkyAngle;

        // DeltaAngle gives the shortest signed difference. From 0 to 180 it is +180, and from 180
        // back to 0 it is -180, so the angle stays within 0 to 180.
        float angleDifference = Mathf.DeltaAngle(startAngle, targetRot);
        float finalTargetAngle = startAngle + angleDifference; 
        
        float startInt = mainLight != null ? mainLight.intensity : 1f;
        float startExposure = originalExposure;
        if (colorAdjustments != null) startExposure = colorAdjustments.postExposure.value;

        float startSmoothness = 0f;
        if (floorMaterial != null && floorMaterial.HasProperty("_Smoothness"))
        {
            startSmoothness = floorMaterial.GetFloat("_Smoothness");
        }

        // ROZMÍSTĚNÍ KALUŽÍ NEBO VYPNUTÍ DEŠTĚ HNED NA STARTU
        if (actRain)
        {
            if (puddlePatterns.Length > 0)
            {
                // Only one randomly picked pattern is activated, with each direct child turned on.
                // An empty array skips this step.
                int randomPatternIndex = Random.Range(0, puddlePatterns.Length);
                for (int i = 0; i < puddlePatterns.Length; i++)
                {
                    if (puddlePatterns[i] != null)
                    {
                        bool shouldBeActive = (i == randomPatternIndex);
                        puddlePatterns[i].SetActive(shouldBeActive);
                        
                        if (shouldBeActive)
                        {
                            foreach (Transform child in puddlePatterns[i].transform)
                            {
                                child.gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            foreach (VisualEffect rain in allRainVFX)
            {
                if (rain != null) rain.Stop();
            }

            foreach (GameObject pattern in puddlePatterns)
            {
                if (pattern != null && pattern.activeSelf)
                {
                    // Patterns stay active here. Each MudPuddle found under a still-active pattern
                    // is told to StartFadeOut instead.
                    MudPuddle[] childPuddles = pattern.GetComponentsInChildren<MudPuddle>();
                    foreach (MudPuddle puddle in childPuddles)
                    {
                        puddle.StartFadeOut(); 
                    }
                }
            }
        }

        while (timeElapsed < transitionTime)
        {
            float t = timeElapsed / transitionTime;
            // Smoothstep easing: t = 0.25 becomes 0.15625 and 0.5 stays 0.5, so changes start and
            // end slowly.
            t = t * t * (3f - 2f * t); 

            if (skyObject != null)
            {
                currentSkyAngle = Mathf.Lerp(startAngle, finalTargetAngle, t);
                Vector3 finalRotVector = Vector3.zero;
                switch (axisOfRotation)
                {
                    case RotationAxis.X: finalRotVector.x = currentSkyAngle; break;
                    case RotationAxis.Y: finalRotVector.y = currentSkyAngle; break;
                    case RotationAxis.Z: finalRotVector.z = currentSkyAngle; break;
                }
                skyObject.localRotation = Quaternion.Euler(finalRotVector);
            }

            if (mainLight != null) mainLight.intensity = Mathf.Lerp(startInt, targetInt, t);
            if (colorAdjustments != null) colorAdjustments.postExposure.value = Mathf.Lerp(startExposure, targetExposure, t);

            if (floorMaterial != null && floorMaterial.HasProperty("_Smoothness"))
            {
                floorMaterial.SetFloat("_Smoothness", Mathf.Lerp(startSmoothness, targetSmoothness, t));
            }

            timeElapsed += Time.deltaTime;
            yield return null;
        }

        // Inside the loop t stays below 1, so the exact targets are set here.
        currentSkyAngle = finalTargetAngle;
        if (mainLight != null) mainLight.intensity = targetInt;
        if (colorAdjustments != null) colorAdjustments.postExposure.value = targetExposure;
        if (floorMaterial != null && floorMaterial.HasProperty("_Smoothness"))
        {
            floorMaterial.SetFloat("_Smoothness", targetSmoothness);
        }

        // DÉŠŤ SE ZAPÍNÁ AŽ PO DOKONČENÍ PŘECHODU
        if (actRain)
        {
            // Rain starts only when actRain was requested, after every value has reached its
            // target.
            foreach (VisualEffect rain in allRainVFX)
            {
                if (rain != null) rain.Play();
            }
        }
    }
}
