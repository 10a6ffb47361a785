/*
 * Drives an AI car mostly by writing the Player component's inputs (vInput, hInput and the drift
 * flags) every frame, plus a direct yaw rotation while grounded and, in FixedUpdate, removal of
 * sideways velocity. Update runs the ground check, stuck detection and then steering, in that
 * order, so the stuck test sees this frame's isGrounded and DriveAndSteer can zero waypointTimer
 * right after it was checked. The bot follows a chain of WaypointNode objects through GetNextNode,
 * aiming at a random sideways offset from each node. Throttle is scaled by the score gap to the
 * human, the weather and the active upgrades, and a Reset.Respawn is triggered when a waypoint
 * takes too long or the car pushes throttle without moving.
 */
using UnityEngine;

public class BotBrain : MonoBehaviour
{
    [Header("Základní Řízení")]
    public float steerSensitivity = 5f;
    public float waypointDistance = 15f;

    [Header("Variabilní Trasa")]
    public float pathWanderOffset = 3f;
    public float wanderSpeed = 0.5f;

    [Header("Tvrdý Reset (Záchrana při záseku)")]
    [Tooltip("Kolik vteřin má bot na to, aby dojel k dalšímu bodu.")]
    public float maxTimePerWaypoint = 8f;

    [Tooltip("Za kolik vteřin se resetuje, pokud drží plyn, ale fyzicky se nehýbe (náraz do zdi).")]
    public float maxPhysicalStuckTime = 2.5f;

    /// <summary>
    /// If this is left empty, Start takes the Player on the same GameObject and immediately sets
    /// isBot on it, so that component must exist.
    /// </summary>
    public Player player;
    public WaypointNode currentTargetNode;

    /// <summary>
    /// currentWanderOffset eases toward targetWanderOffset in DriveAndSteer, and a new target is
    /// drawn each time the waypoint advances, so the bot drifts between lanes gradually instead of
    /// jumping.
    /// </summary>
    private float currentWanderOffset;
    private float targetWanderOffset;

    /// <summary>
    /// waypointTimer counts time since the last waypoint switch or reset; physicalStuckTimer counts
    /// only an unbroken run of throttle without speed.
    /// </summary>
    private float waypointTimer = 0f;
    private float physicalStuckTimer = 0f;
    private Reset botResetScript;

    [Header("Magická Gumička (Vyvážení obtížnosti)")]
    public Player humanPlayer;
    public float catchUpBoost = 1.3f; // Zrychlení když bot ztrácí na hráče
    public float letPlayerCatchUp = 0.85f; // Zpomalení když je bot hodně napřed

    [Header("Propojení na Upgrady")]
    public WeatherManager weatherManager;
    private Upgrade_Jesterka jesterka;
    private Upgrade_Chrt chrt;
    private Upgrade_Kanec kanec;

    [Header("Detekce země (Pro skokánky)")]
    public LayerMask groundMask;
    public Transform raycastPos;
    private Rigidbody rb;
    private bool isGrounded = false;
    void Start()
    {
        if (player == null) player = GetComponent<Player>();
        rb = GetComponent<Rigidbody>();
        
        player.isBot = true;
        botResetScript = GetComponent<Reset>();
        
        jesterka = GetComponent<Upgrade_Jesterka>();
        chrt = GetComponent<Upgrade_Chrt>();
        kanec = GetComponent<Upgrade_Kanec>();

        // The loop keeps the last non-bot Player it meets; if there is none, humanPlayer stays
        // null and the rubber band and Kanec logic are skipped.
        if (humanPlayer == null)
        {
            foreach(Player p in Object.FindObjectsByType<Player>(FindObjectsSortMode.None))
            {
                if (!p.isBot) humanPlayer = p;
            }
        }

        // The current offset starts equal to the target, so there is no easing on the first
        // frames; with pathWanderOffset 3 the value lies between -3 and 3.
        targetWanderOffset = Random.Range(-pathWanderOffset, pathWanderOffset);
        currentWanderOffset = targetWanderOffset;
    }

    [Header("CHEATY PRO BOTA (Odstranění fyziky)")]
    public float cheatTurnPower = 4f; // Vynikající zatáčení
    public bool killLateralSlip = true; // Zapnout absolutní přichycení do zatáčky

    void Update()
    {
        // With no target (GetNextNode can return null at a dead end) or a disabled Player, the
        // inputs are zeroed and neither timer advances.
        if (currentTargetNode == null || !player.enabled)
        {
            player.vInput = 0f;
            player.hInput = 0f;
            return;
        }

        CheckGrounded();
        DetectHardStuck();
        DriveAndSteer();
    }

    void CheckGrounded()
    {
        if (raycastPos == null) return;
        // If raycastPos is missing, isGrounded keeps its initial false, which disables the cheat
        // rotation, throttle cut, drifting, slip removal and the physical stuck check.
        isGrounded = Physics.Raycast(raycastPos.position, -transform.up, 2f, groundMask);
    }

    void DetectHardStuck()
    {
        waypointTimer += Time.deltaTime;

        if (waypointTimer >= maxTimePerWaypoint)
        {
            TriggerReset("Nezvládl dojet k bodu včas");
            return;
        }

        // All three conditions must hold on every frame; one frame that fails resets the count, so
        // the default 2.5 s must be continuous.
        if (player.vInput > 0.5f && isGrounded && rb.linearVelocity.magnitude < 2f)
        {
            physicalStuckTimer += Time.deltaTime;
            if (physicalStuckTimer >= maxPhysicalStuckTime)
            {
                TriggerReset("Fyzicky zaseknutý o překážku");
            }
        }
        else
        {
            physicalStuckTimer = 0f; 
        }
    }

    /// <summary>
    /// The reason is only logged; the timers are zeroed even without a Reset component, so such a
    /// bot just starts timing over.
    /// </summary>
    void TriggerReset(string reason)
    {
        if (botResetScript != null)
        {
            Debug.Log($"Bot {gameObject.name} se resetuje! Důvod: {reason}");
            botResetScript.Respawn();
        }
        waypointTimer = 0f;
        physicalStuckTimer = 0f;
    }

    void DriveAndSteer()
    {
        // The blend factor is Time.deltaTime * wanderSpeed, so at 60 fps with wanderSpeed 0.5
        // about 0.8 % of the remaining gap is closed per frame.
        currentWanderOffset = Mathf.Lerp(currentWanderOffset, targetWanderOffset, Time.deltaTime * wanderSpeed);
        Vector3 aimPoint = currentTargetNode.transform.position + (currentTargetNode.transform.right * currentWanderOffset);

        // Both points are flattened to y = 0 so ramps and height differences affect neither the
        // direction nor the distance.
        Vector3 currentPos = new Vector3(transform.position.x, 0f, transform.position.z);
        Vector3 targetPosFlat = new Vector3(aimPoint.x, 0f, aimPoint.z);
        Vector3 directionToTarget = (targetPosFlat - currentPos).normalized;

        // The sign says which side the target is on and the size grows with the angle; a target
        // 30° to the right of a level forward gives 0.5, times steerSensitivity 5 is 2.5, clamped
        // to 1.
        float steerAmount = Vector3.Dot(Vector3.Cross(transform.forward, directionToTarget), transform.up);
        // Angle in degrees about world up, from -180 to 180; it drives the cheat rotation,
        // throttle cut, drift decision and upgrade choice.
        float signedAngle = Vector3.SignedAngle(transform.forward, directionToTarget, Vector3.up);
        float distanceToTarget = Vector3.Distance(currentPos, targetPosFlat);

        // --- VYUŽITÍ UPGRADŮ ---
        TryUseUpgrades(signedAngle, distanceToTarget);

        // --- JEMNÉ VŠEOBECNÉ ŘÍZENÍ (volant) ---
        player.hInput = Mathf.Clamp(steerAmount * steerSensitivity, -1f, 1f);

        // --- CHEAT ROTACE: Bot se otočí taktéž tělem auta ---
        if (isGrounded)
        {
            // Turns a share of the remaining angle per second; 40° with cheatTurnPower 4 at 60 fps
            // turns about 2.7° this frame.
            transform.Rotate(0f, signedAngle * Time.deltaTime * cheatTurnPower, 0f, Space.World);
        }

        // Dynamicky a chytře ovládáme plyn (vInput) podle toho, jaké upgrady získal
        float finalSpeedMultiplier = 1f;

        if (humanPlayer != null)
        {
            // Positive means the bot is ahead; below -400 the bot speeds up, above 600 it slows,
            // and in between the multiplier stays 1.
            float scoreDiff = player.raceScore - humanPlayer.raceScore;
            if (scoreDiff < -400f)
            {
                finalSpeedMultiplier = catchUpBoost; // Nezdržitelně pronásleduje!
            }
            else if (scoreDiff > 600f)
            {
                finalSpeedMultiplier = letPlayerCatchUp; //Nechá hráče dojet!
            }
        }

        // Weather factors multiply the rubber band value, so vInput can exceed 1: trailing by 500
        // in rain without Ještěrka gives 1.3 * 0.7 = 0.91, and 1.3 on a clear day with Chrt gives
        // 1.56.
        if (weatherManager != null)
        {
            // Zjednodušené vyhodnocení aktivních efektů
            bool jesterkaActive = (jesterka != null && jesterka.isUpgradeActive);
            bool chrtActive = (chrt != null && chrt.isUpgradeActive);
            bool kanecActive = (kanec != null && kanec.isUpgradeActive);
            
            // Déšť
            if (weatherManager.currentWeather == WeatherType.Rain)
            {
                if (!jesterkaActive) finalSpeedMultiplier *= 0.7f; // Brzdí
            }
            // Jasno
            else if (weatherManager.currentWeather == WeatherType.Clear)
            {
                if (chrtActive) finalSpeedMultiplier *= 1.2f; // Akcelerace!
            }
            // Noc
            else if (weatherManager.currentWeather == WeatherType.Night)
            {
                if (!kanecActive) finalSpeedMultiplier *= 0.8f;
            }
            
            // Aktivní Kanec bota mírně zpomalí
            if (kanecActive) finalSpeedMultiplier *= 0.9f;
        }

        // Above 35° off target on the ground, throttle drops to 65 % of the multiplier.
        if (Mathf.Abs(signedAngle) > 35f && isGrounded)
        {
            player.vInput = finalSpeedMultiplier * 0.65f;
        }
        else
        {
            player.vInput = finalSpeedMultiplier;
        }

        // --- INTELIGENTNÍ DRIFTOVÁNÍ ---
        if (Mathf.Abs(signedAngle) > 25f)
        {
            // Over 25° but slow or airborne, the drift flags keep whatever they held last frame.
            if (rb.linearVelocity.magnitude > 10f && isGrounded)
            {
                player.driftHeld = true;
                // driftHeld stays true while the condition lasts, but driftDown is true only while
                // not yet drifting, giving a single press.
                if (!player.isDrifting) player.driftDown = true;
                else player.driftDown = false;
            }
        }
        else
        {
            // Once the angle falls to 25° or less, a running drift is signalled to end through
            // driftUp.
            if (player.isDrifting) player.driftUp = true;
            player.driftHeld = false;
            player.driftDown = false;
        }

        // --- PŘESKAKOVÁNÍ BODŮ DLE PROJEKCE (Anti-Clipping) ---
        distanceToTarget = Vector3.Distance(currentPos, targetPosFlat);
        
        // Zjistíme zda bod neproletěl pod bota
        Vector3 botFlatFwd = new Vector3(transform.forward.x, 0f, transform.forward.z).normalized;
        // directionToTarget was computed before this frame's cheat rotation; a negative dot means
        // the aim point already lies behind the flat forward.
        bool isBehind = Vector3.Dot(botFlatFwd, directionToTarget) < 0f;

        // Pokud bot dosáhl bodu, nebo ho těsně minul
        if (distanceToTarget < waypointDistance || (distanceToTarget < waypointDistance * 1.2f && isBehind))
        {
            // Advances within waypointDistance, or within 1.2 times it when the point is already
            // behind, so 15 becomes 18 for a just-missed node; a null result makes Update idle the
            // bot from then on.
            currentTargetNode = currentTargetNode.GetNextNode();
            targetWanderOffset = Random.Range(-pathWanderOffset, pathWanderOffset);
            waypointTimer = 0f;
        }
    }

    /// <summary>
    /// Each upgrade is considered only when owned, not cooling down and not already active, and the
    /// checks run every frame before the throttle is set.
    /// </summary>
    void TryUseUpgrades(float angleToTarget, float distanceToTarget)
    {
        // --- CHRT ---
        if (chrt != null && chrt.hasUpgrade && !chrt.isCooldown && !chrt.isUpgradeActive)
        {
            // Použije ho, pokud je zatáčka před ním lehká (do 15 stupňů) a cíl je daleko
            if (Mathf.Abs(angleToTarget) < 15f && distanceToTarget > 25f)
            {
                // Chrt is used on a nearly straight line, under 15°, toward a target farther than
                // 25 units.
                chrt.BotUseAbility();
            }
        }

        // --- JEŠTĚRKA ---
        if (jesterka != null && jesterka.hasUpgrade && !jesterka.isCooldown && !jesterka.isUpgradeActive)
        {
            // Logika: Pokud prší, nebo se blížíme do ostré zatáčky (>30 stupňů), aktivujeme to!
            if ((weatherManager != null && weatherManager.currentWeather == WeatherType.Rain) || Mathf.Abs(angleToTarget) > 30f)
            {
                // Ještěrka is used in rain regardless of angle, or anywhere on a turn sharper than
                // 30°.
                jesterka.BotUseAbility();
            }
        }

        // --- KANEC ---
        if (kanec != null && kanec.hasUpgrade && !kanec.isCooldown && !kanec.isUpgradeActive)
        {
            // Použije ho, když je hráč blízko
            if (humanPlayer != null)
            {
                // This is a full 3D distance, unlike the flattened distances used for steering.
                float distToHuman = Vector3.Distance(transform.position, humanPlayer.transform.position);
                if (distToHuman < 15f)
                {
                    kanec.BotUseAbility();
                }
            }
        }
    }

    void FixedUpdate()
    {
        // Odstranění bočního smyku u bota
        if (killLateralSlip && rb != null && player.enabled && isGrounded)
        {
            // Uses the isGrounded from the last Update; the local sideways component is zeroed and
            // the rest, including vertical speed, is kept.
            Vector3 localVelocity = transform.InverseTransformDirection(rb.linearVelocity);
            localVelocity.x = 0f; // Vyřízlo veškerou setrvačnost do bočních stran
            rb.linearVelocity = transform.TransformDirection(localVelocity);
        }
    }
}
