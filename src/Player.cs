using System.Collections;
using UnityEngine;

/// <summary>
/// Physics replaces linearVelocity every grounded FixedUpdate, so the Rigidbody only carries
/// gravity and collisions; speed lives in current_speed.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Player : MonoBehaviour
{
    [Header("Je tohle Bot?")]
    [Tooltip("Pokud je zaškrtnuto, auto ignoruje klávesnici a čeká na povely z AI skriptu.")]
    public bool isBot;

    [Header("Závodní Data (Pořadí)")]
    public int currentLap = 1;
       [Header("Identita")]
    public string playerName = "Rytíř Bezejmenný"; // Výchozí jméno, které se přepíše z hlavního menu

    public int lastCheckpoint;
    public float raceScore;

    /// <summary>
    /// Bots write these inputs from another script; Update only overwrites them when isBot is
    /// false.
    /// </summary>
    [HideInInspector] public float vInput;
    [HideInInspector] public float hInput;
    [HideInInspector] public bool driftDown, driftHeld, driftUp;

    

    [Header("Závod")]
    public string finalRaceTime = "--:--.--";

    [Header("Vizuální efekty (Juice)")]
    public Transform kartBody;

    [Header("Kola (Rozdělená logika)")]
    public Transform[] steerHubs; // Roviny (Head_Main), které se otáčí (Y)
    public Transform[] frontRollingWheels; // Přední pneumatiky Cily_Obec_... (otáčej jen X)
    public Transform[] rearRollingWheels; // Zadní pneumatiky Wolf_Kola_A (otáčej jen X)

    public float current_speed;
    Vector3 lastPosition; // Pro výpočet rychlosti kutálení

    /// <summary>
    /// Swapped between desiredMaxSpeed and boost_speed by HandleBoost each FixedUpdate, so direct
    /// writes last one step unless boostTime is set.
    /// </summary>
    [HideInInspector] public float current_max_speed;
    Rigidbody rb;
    Vector3 moveDirection;
    int driftDirection;
    float driftTime;
    float boostTime;
    public bool isDrifting { get; private set; }

    [Header("Ovládání (Input osy)")]
    public string accelerateAxis = "Vertical";
    public string steerAxis = "Horizontal";
    public KeyCode driftKey = KeyCode.Space;

    public float bodyTiltAngle = 12f;
    public float bodyTiltSpeed = 8f;
    public float maxWheelTurnAngle = 30f;
    public Vector3 wheelRotationAxis = new Vector3(1, 0, 0); // Osa v modelu kola, kolem které se kutálí

    [Header("Rychlost a pohyb")]
    public float desiredMaxSpeed = 75f;
    public float boost_speed = 90f;
    public float acceleration = 1.5f;
    public float turn_speed = 60f;

    [Header("Driftování")]
    public float drift_turn_speed = 120f;
    public float drift_grip = 2.5f;

    [Header("Fyzika a terén")]
    public float airGravityMultiplier = 3f;
    public float gravityForce = 5000f;
    public Transform raycastPos;
    public LayerMask groundMask;
    public float maxSlopeAngle = 55f;

    public float normal_grip = 15f;
    public bool isGrounded;
    Vector3 groundNormal = Vector3.up;

    // Tato proměnná určuje, jestli se má 3D přeskupovat do 2D (rotace Y, pohyb Z)
    // Zatím ji necháme vypnutou (false), aby auto jelo normálně
    [HideInInspector] public bool is2DMode = false;

    [Header("Knockout Systém")]
    public bool isKnockedOut;
    public Animator driverAnimator; // Přetáhni sem Animator řidiče

    [HideInInspector] public float defaultMaxSpeed;
    [HideInInspector] public float defaultTurnSpeed;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        current_max_speed = desiredMaxSpeed;
        defaultMaxSpeed = desiredMaxSpeed;
        defaultTurnSpeed = turn_speed;
        moveDirection = transform.forward;
        lastPosition = transform.position;
    }

    /// <summary>
    /// Inputs are read and ground is checked per frame, while movement runs in FixedUpdate on the
    /// latest values.
    /// </summary>
    void Update()
    {
        if (!isBot)
        {
            vInput = Input.GetAxisRaw(accelerateAxis);
            hInput = Input.GetAxisRaw(steerAxis);
            driftDown = Input.GetKeyDown(driftKey);
            driftHeld = Input.GetKey(driftKey);
            driftUp = Input.GetKeyUp(driftKey);
        }
        // Pokud je to bot, inputy (vInput, hInput...) už jsou naplněné skriptem BotDriver

        CheckGround();
        HandleDriftInput();
        VisualJuice();
    }

    void FixedUpdate()
    {
        Move();
        Steer();
        AlignWithGround();
        HandleBoost();
    }

    void VisualJuice()
    {
        // 1. NAKLÁNĚNÍ KAROSERIE (Drift a zatáčky)
        if (kartBody != null)
        {
            float targetTilt = 0f;
            if (!is2DMode && hInput != 0)
            {
                targetTilt = hInput * -bodyTiltAngle;
                // Drift tilt follows the drift side, not the current stick, and is 1.5 times
                // stronger: 12 gives 18 degrees.
                if (isDrifting) targetTilt = driftDirection * -bodyTiltAngle * 1.5f;
            }
            Quaternion targetRot = Quaternion.Euler(0, 0, targetTilt);
            kartBody.localRotation = Quaternion.Lerp(kartBody.localRotation, targetRot, bodyTiltSpeed * Time.deltaTime);
        }

        // 2. FYZIKÁLNÍ ROTACE KOL (Čistě dle rychlosti autíčka)
        float distanceMoved = Vector3.Dot(transform.position - lastPosition, transform.forward);
        lastPosition = transform.position;
        // Rotation in degrees per unit moved; 0.2 units in a frame turns the wheels 30 degrees.
        float forwardRotAmount = distanceMoved * 150f;

        // Přední kola se točí vždy
        foreach (Transform fw in frontRollingWheels)
        {
            if (fw != null) fw.Rotate(wheelRotationAxis * forwardRotAmount, Space.Self);
        }

        // Zadní kola se při driftu nekutálí
        float rearRotAmount = isDrifting ? 0 : forwardRotAmount;
        foreach (Transform rw in rearRollingWheels)
        {
            if (rw != null) rw.Rotate(wheelRotationAxis * rearRotAmount, Space.Self);
        }

        // 3. ÚHEL PŘÍDRŽE (Roviny)
        float steerAngle = hInput * maxWheelTurnAngle;
        foreach (Transform hub in steerHubs)
        {
            if (hub != null) hub.localRotation = Quaternion.Euler(0, 0, steerAngle);
        }
    }
    
    void CheckGround()
    {
        RaycastHit hit;

        // Raycast vyletí z raycastPos směrem dolů.
        if (Physics.Raycast(raycastPos.position + transform.up * 0.5f, -transform.up, out hit, 1.5f, groundMask))
        {
            // Detekce svahu
            if (Vector3.Angle(hit.normal, Vector3.up) <= maxSlopeAngle)
            {
                isGrounded = true;
                groundNormal = hit.normal;
            }
            else isGrounded = false; // Příliš strmé
        }
        else
        {
            isGrounded = false; // Letíme do dáli
        }
    }

    // Fyzikální eliminace šplhání do zdi
    void OnCollisionStay(Collision collision)
    {
        if (collision.contacts.Length > 0)
        {
            Vector3 normal = collision.contacts[0].normal;
            if (Vector3.Angle(normal, Vector3.up) > maxSlopeAngle)
            {
                // Pokud hráč tlačí proti straně strmé zdi (Dot < -0.2f), prudce zpomal
                if (Vector3.Dot(transform.forward, normal) < -0.2f)
                {
                    current_speed = Mathf.Lerp(current_speed, 0, 20f * Time.fixedDeltaTime);
                }
            }
        }
    }

    void Move()
    {

        // Knockoutované auto se nehýbe
        if (isKnockedOut) return;

        if (isGrounded)
        {
            // Výpočet rychlostí na zemi
            if (vInput > 0.1f) current_speed = Mathf.Lerp(current_speed, current_max_speed, acceleration * Time.fixedDeltaTime);
            else if (vInput < -0.1f) current_speed = Mathf.Lerp(current_speed, -desiredMaxSpeed / 2, 2f * Time.fixedDeltaTime);
            else current_speed = Mathf.Lerp(current_speed, 0, 1f * Time.fixedDeltaTime);

            // Uživatelská hladkost v klouzání = Drift grip
            float gripUsed = isDrifting ? drift_grip : normal_grip;

            // 1. Vektor pohybu se postupně stáčí ke směru auta
            moveDirection = Vector3.Slerp(moveDirection, transform.forward, gripUsed * Time.fixedDeltaTime);

            // 2. Směr pohybu promítnutý na nakloněnou trať
            Vector3 resultVelocity = Vector3.Cross(Vector3.Cross(Vector3.up, moveDirection), groundNormal).normalized * current_speed;

            // 3. Nastavení rychlosti a přitlačení auta k zemi
            rb.linearVelocity = resultVelocity;
            // Multiplied by fixedDeltaTime under Acceleration mode, so 5000 gives about 100 units
            // per second squared at a 0.02 step.
            rb.AddForce(-groundNormal * gravityForce * Time.fixedDeltaTime, ForceMode.Acceleration);
        }
        else
        {
            // Letím vzduchem
            Vector3 v = rb.linearVelocity;
            Vector3 fwd = transform.forward * current_speed;
            // In the air only the horizontal velocity is driven; the vertical part is left to
            // gravity.
            rb.linearVelocity = new Vector3(fwd.x, v.y, fwd.z);
            rb.AddForce(Physics.gravity * airGravityMultiplier, ForceMode.Acceleration);
        }
    }

    void Steer()
    {
        if (isKnockedOut) return;

        // Below speed 5 the kart cannot turn on the spot.
        if (hInput != 0 && Mathf.Abs(current_speed) > 5f)
        {
            float currentInput = hInput;
            float currentTurnSpeed = isGrounded ? turn_speed : turn_speed * 0.5f; // V letu zatáčíme špatně

            // Drift mění otáčení
            if (isDrifting && isGrounded)
            {
                currentTurnSpeed = drift_turn_speed;
                // Steering with the drift side tightens the turn to 1.5; against it only widens to
                // 0.2, so the drift direction cannot be reversed mid-drift.
                if (hInput > 0) currentInput = (driftDirection == 1) ? 1.5f : 0.2f;
                if (hInput < 0) currentInput = (driftDirection == -1) ? -1.5f : -0.2f;
            }
            else if (current_speed < 0) currentInput *= -1f; // Zpětná jízda

            transform.Rotate(0, currentInput * currentTurnSpeed * Time.fixedDeltaTime, 0, Space.Self);
        }
    }

    void HandleDriftInput()
    {
        // Drift starts only on the key press frame with steering, above speed 30 and on the
        // ground; holding the key earlier does nothing.
        if (driftDown && hInput != 0 && !isDrifting && Mathf.Abs(current_speed) > 30f && isGrounded)
        {
            isDrifting = true;
            driftDirection = (hInput > 0) ? 1 : -1;
        }
        if (driftHeld && isDrifting && isGrounded) driftTime += Time.deltaTime;
        if (driftUp && isDrifting)
        {
            isDrifting = false;
            driftTime = 0f;
            driftDirection = 0;
        }
        // Falling below 10 or leaving the ground ends the drift without resetting driftDirection.
        if (current_speed < 10f || !isGrounded)
        {
            isDrifting = false;
            driftTime = 0f;
        }
    }

    void HandleBoost()
    {
        if (boostTime > 0f)
        {
            boostTime -= Time.fixedDeltaTime;
            current_max_speed = boost_speed;
        }
        else if (!is2DMode) current_max_speed = desiredMaxSpeed;
    }

    void AlignWithGround()
    {
        if (isGrounded)
        {
            // Natočení podle normály země, i v klopených zatáčkách
            Vector3 projectedForward = Vector3.ProjectOnPlane(transform.forward, groundNormal).normalized;
            // Zero when facing straight along the ground normal; LookRotation would fail on it.
            if (projectedForward != Vector3.zero)
            {
                Quaternion targetRot = Quaternion.LookRotation(projectedForward, groundNormal);
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, 15f * Time.fixedDeltaTime);
            }
        }
        else
        {
            // Ve vzduchu se srovná i náklon postranní
            Quaternion targetRot = Quaternion.Euler(0, transform.eulerAngles.y, 0);
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, 1.5f * Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Must be started as a coroutine; the car is frozen for 2 seconds, and overlapping runs end on
    /// the first one's timer.
    /// </summary>
    public IEnumerator ApplyKnockout()
    {
        isKnockedOut = true;
        current_speed = 0;
        rb.linearVelocity = Vector3.zero; // Okamžité zastavení
        
        // Spustit animaci, pokud existuje
        if (driverAnimator != null)
        {
            driverAnimator.SetTrigger("Knockout");
        }

        yield return new WaitForSeconds(2f);
        
        isKnockedOut = false;
    }
}
