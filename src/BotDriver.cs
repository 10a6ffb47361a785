using UnityEngine;

/// <summary>
/// Standalone bot that moves by setting Rigidbody velocity directly instead of through Player
/// inputs.
/// </summary>
public class BotDriver : MonoBehaviour
{
    [Header("Cesta a Navigace")]
    [Tooltip("Sem přetáhni úplně první bod (WaypointNode) na trati")]
    public WaypointNode currentTargetNode; 
    
    [Header("Řízení a Fyzika")]
    public Rigidbody rb;
    public Transform raycastPoint; // Bod odkud se pouští paprsek dolů pro zjištění sklonu terénu
    public LayerMask groundMask;

    [Header("Propojení na Systémy")]
    public WeatherManager weatherManager;
    private Upgrade_Jesterka jesterka;
    private Upgrade_Chrt chrt;
    private Upgrade_Kanec kanec;

    public float baseMaxSpeed = 45f; // Trochu citelně menší než hráč pro vyvážení
    public float turnSpeed = 5f;     // Jak rychle se dokáže otočit za waypointem
    private float currentSpeed;
    private bool isGrounded;

    void Start()
    {
        // Vyzvednutí nutných komponent
        if (rb == null) rb = GetComponent<Rigidbody>();
        
        jesterka = GetComponent<Upgrade_Jesterka>();
        chrt = GetComponent<Upgrade_Chrt>();
        kanec = GetComponent<Upgrade_Kanec>();
    }

    void Update()
    {
        CheckGround();
        ThinkAboutWeatherAndUpgrades();
        SteerAndMove();
    }

    void CheckGround()
    {
        // Zjistí, zda je bot na zemi, a natočí ho podle normály terénu
        if (Physics.Raycast(raycastPoint.position, -transform.up, out RaycastHit hit, 2f, groundMask))
        {
            isGrounded = true;
            // Rotation that maps the current up onto the ground normal, applied on top of the
            // present rotation to keep heading.
            Quaternion targetRot = Quaternion.FromToRotation(transform.up, hit.normal) * transform.rotation;
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, 10f * Time.deltaTime);
        }
        else
        {
            isGrounded = false;
        }
    }

    void ThinkAboutWeatherAndUpgrades()
    {
        float targetSpeed = baseMaxSpeed;
        // Turn speed is reset to 5 each frame, so the public turnSpeed only holds the smoothed
        // value.
        float targetTurnSpeed = 5f; // Výchozí rychlost zatáčení

        bool jesterkaActive = jesterka != null && jesterka.isUpgradeActive;
        bool chrtActive = chrt != null && chrt.isUpgradeActive;
        bool kanecActive = kanec != null && kanec.isUpgradeActive;

        // Vyhodnocení počasí
        if (weatherManager != null)
        {
            if (weatherManager.currentWeather == WeatherType.Rain)
            {
                if (jesterkaActive)
                {
                    targetTurnSpeed = 8f; // Ještěrka dokáže v dešti zatáčet skoro jako za sucha
                }
                else
                {
                    // Rain without Jesterka gives 45 times 0.6 = 27 target speed.
                    targetSpeed *= 0.6f; // Déšť ho brzdí
                    targetTurnSpeed = 3f;
                }
            }
            else if (weatherManager.currentWeather == WeatherType.Clear)
            {
                // Za jasna Chrt zrychluje
                if (chrtActive)
                {
                    targetSpeed *= 1.3f;
                }
            }
            else if (weatherManager.currentWeather == WeatherType.Night)
            {
                // V noci bez Kance zpomalí
                if (!kanecActive)
                {
                    targetSpeed *= 0.8f;
                }
            }
        }

        // Aktivní Kanec bota zpomalí
        if (kanecActive)
        {
            targetSpeed *= 0.85f;
        }

        // Vyhlazení změny nastavení
        currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, Time.deltaTime * 2f);
        turnSpeed = Mathf.Lerp(turnSpeed, targetTurnSpeed, Time.deltaTime * 2f);
    }

    void SteerAndMove()
    {
        // While airborne no steering or speed is applied; only extra downward velocity.
        if (currentTargetNode == null || !isGrounded)
        {
            // Ve vzduchu bota přitlačí k zemi
            if (!isGrounded) rb.linearVelocity += Vector3.down * 10f * Time.deltaTime;
            return;
        }

        // Otočení směrem k bodu
        Vector3 targetPos = currentTargetNode.transform.position;
        Vector3 dir = (targetPos - transform.position).normalized;
        // Normalised before flattening, so dir is shorter than 1 on slopes; LookRotation only
        // needs its direction.
        dir.y = 0; // Jen vodorovný směr
        
        if (dir != Vector3.zero)
        {
            Quaternion lookRot = Quaternion.LookRotation(dir);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, turnSpeed * Time.deltaTime);
        }

        // Jízda dopředu aktuální rychlostí
        Vector3 forwardVel = transform.forward * currentSpeed;
        
        // Zachování svislé rychlosti kvůli gravitaci
        rb.linearVelocity = new Vector3(forwardVel.x, rb.linearVelocity.y, forwardVel.z); 

        // Po dosažení bodu přejde na další
        if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(targetPos.x, targetPos.z)) < 10f)
        {
            currentTargetNode = currentTargetNode.GetNextNode();
        }
    }
}
