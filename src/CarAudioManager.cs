using UnityEngine;

/// <summary>
/// Drives engine pitch from speed and fades a looping skid sound while drifting.
/// </summary>
public class CarAudioManager : MonoBehaviour
{
    [Header("Propojení")]
    public Player playerScript; // Sem přetáhni komponentu Player (obvykle na rodičovském objektu)

    [Header("Audio Zdroje")]
    public AudioSource engineSource;
    public AudioSource driftSource;

    [Header("Nastavení Motoru")]
    public float minEnginePitch = 0.8f;  // Volnoběh nebo pomalé nabírání
    public float maxEnginePitch = 2.0f;  // Maximální otáčky ve vysoké rychlosti
    public float speedForMaxPitch = 80f; // Rychlost, při které je pitch už na max

    [Header("Nastavení Driftu")]
    [Range(0f, 1f)]
    public float maxDriftVolume = 0.7f;  // Maximální hlasitost škrábání pneumatik
    [Tooltip("Jak rychle zvuk naběhne a zmizí (vyšší číslo = rychlejší reakce)")]
    public float driftFadeSpeed = 12f;
    [Tooltip("Minimální rychlost, při které už pískají gumy")]
    public float minDriftSpeed = 15f;

    void Start()
    {
        // Automatické přiřazení skriptu Playeru, pokud jsi ho nezvládl dát v Inspektoru
        if (playerScript == null)
            playerScript = GetComponent<Player>();

        // Spustí motor, pokud není aktivní
        if (engineSource != null && !engineSource.isPlaying)
            engineSource.Play();

        // Připraví drift zvuk na pozadí (ale ztlumený na 0)
        if (driftSource != null)
        {
            // Drift clip loops silently from start so later fades only change volume.
            driftSource.volume = 0f;
            if (!driftSource.isPlaying)
                driftSource.Play();
        }
    }

    void Update()
    {
        if (playerScript == null) return;

        HandleEngineSound();
        HandleDriftSound();
    }

    void HandleEngineSound()
    {
        if (engineSource == null) return;

        // Vypočítá, jak rychle auto jede, z "current_speed" v Player
        float currentSpeed = Mathf.Abs(playerScript.current_speed);
        
        // Mapování z vaší rychlosti na interval 0 až 1
        float speedRatio = currentSpeed / speedForMaxPitch;
        // Above speedForMaxPitch pitch stays at maximum; at 40 of 80 the target pitch is 1.4.
        speedRatio = Mathf.Clamp01(speedRatio); // Drží hodnotu mezi 0 a 1

        // Vypočítá cílovou výšku (Pitch) pro motor
        float targetPitch = Mathf.Lerp(minEnginePitch, maxEnginePitch, speedRatio);

        // Hladké přechody (bez něj by motor "přeskakoval" jako na kassetě)
        engineSource.pitch = Mathf.Lerp(engineSource.pitch, targetPitch, Time.deltaTime * 5f);
    }

    void HandleDriftSound()
    {
        if (driftSource == null) return;

        float targetVolume = 0f;
        
        // Udržujeme obě stopy jako absolutní hodnoty (bez ohledu na to, zda auto letí reverzně dozadu nebo dopředu)
        float currentSpeed = Mathf.Abs(playerScript.current_speed);
        float absoluteSteer = Mathf.Abs(playerScript.hInput);

        // ZDE SE ROZHODUJE: POUŠTIT, NEBO NEPOUŠTĚT ZVUK DRIFTU
        if (Input.GetKey(playerScript.driftKey) && playerScript.isGrounded && currentSpeed > minDriftSpeed && absoluteSteer > 0.1f)
        {
            // Čím víc jsou natočená kola (hInput), tím hlasitější je drift
            targetVolume = maxDriftVolume * absoluteSteer; 

            // Drift zvuk má pitch: Drift zvuk se zrychluje podle toho jak moc se blíží k svému limitu
            float speedRatioForPitch = currentSpeed / playerScript.desiredMaxSpeed;
            float targetDriftPitch = Mathf.Lerp(0.85f, 1.25f, speedRatioForPitch);
            // When the condition fails only volume fades out; pitch keeps its last value.
            driftSource.pitch = Mathf.Lerp(driftSource.pitch, targetDriftPitch, Time.deltaTime * 10f);
        }

        // Plynulá změna hlasitosti
        driftSource.volume = Mathf.Lerp(driftSource.volume, targetVolume, Time.deltaTime * driftFadeSpeed);
    }
}
