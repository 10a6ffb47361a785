using UnityEngine;

/// <summary>
/// Player-driven car: a detached sphere Rigidbody provides motion and the visual model follows it.
/// </summary>
public class ArcadeCarController : MonoBehaviour
{
    [Header("Propojení")]
    public Rigidbody sphereRB; // Koule pro Rigidbody fyziku
    public Transform carVisual; // 3D model auta (aby se mohlo točit a klidně na ploše)
    [Tooltip("Sem přetáhni 3D model těla auta (bez kol), který se má naklánět do zatáček")]
    public Transform carBody;   // Karoserie (aby se v zatáčce naklánělo)

    [Header("Výkon a ovládání")]
    public float forwardSpeed = 50f;
    public float reverseSpeed = 20f;
    public float turnSpeed = 150f;
    public float modifiedDrag = 3f; // Jak rychle koule zpomaluje na výchozí tření

    [Header("Kola - Zatáčení")]
    public Transform[] steeringParents; // Otáčejí se do stran (Rodičovské objekty)

    [Header("Kola - Točení")]
    public Transform[] rollingMeshes;   // Samotný mesh kola (Otáčí se 360 stupňů)

    [Header("Arkádový náklon")]
    public float maxTiltAngle = 15f;    // Maximální úhel naklopení karoserie do zatáčky
    public float tiltSpeed = 5f;
    public float maxWheelSteer = 30f;   // Maximální natočení předních kol do stran

    [Header("Detekce země")]
    public LayerMask groundLayer;
    public Transform raycastPoint; // Paprsek se pouští odsud

    private float moveInput;
    private float turnInput;
    private bool isGrounded;

    void Start()
    {
        // Kouli osamostatníme, aby nezdědila naše obracení a pohyb
        sphereRB.transform.parent = null;
        
        // Koule se nesmí převracet v osách X a Z
        sphereRB.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }

    void Update()
    {
        // Čtení vstupu
        moveInput = Input.GetAxis("Vertical");
        turnInput = Input.GetAxis("Horizontal");

        // Auto následuje pozici koule
        transform.position = sphereRB.transform.position;

        // Zatáčet lze jen když se auto pohybuje
        float currentSpeed = sphereRB.linearVelocity.magnitude;
        // Below 0.5 speed steering is ignored; full turn rate is reached at speed 5.
        if (currentSpeed > 0.5f)
        {
            // Reversing flips the steer sign so turning feels like a real car backing up.
            float direction = moveInput >= 0 ? 1f : -1f;
            float speedRatio = Mathf.Clamp01(currentSpeed / 5f); // Plné zatáčení od rychlosti 5
            
            // Otočení modelu auta
            carVisual.Rotate(Vector3.up, turnInput * turnSpeed * speedRatio * direction * Time.deltaTime, Space.World);
            
            // Otáčíme i koulí, aby jela ve směru auta
            sphereRB.MoveRotation(Quaternion.Euler(0, carVisual.eulerAngles.y, 0));
        }

        // --- Vizuální naklání karoserie (Arkádový efekt) ---
        if (carBody != null)
        {
            // Karoserie se naklání pouze pokud jedeme a právě zatáčíme
            float targetTilt = turnInput * maxTiltAngle * Mathf.Clamp01(currentSpeed / 10f);
            // Negative Z tilt leans the body opposite to the steer input sign.
            Quaternion targetRotation = Quaternion.Euler(0f, 0f, -targetTilt);
            carBody.localRotation = Quaternion.Lerp(carBody.localRotation, targetRotation, Time.deltaTime * tiltSpeed);
        }

        // Animace kol
        AnimateWheels();
    }

    void FixedUpdate()
    {
        // Kontrola země pod autem
        RaycastHit hit;
        // Fixed world-down ray of 1.5, independent of the car's tilt.
        isGrounded = Physics.Raycast(raycastPoint.position, -Vector3.up, out hit, 1.5f, groundLayer);

        if (isGrounded)
        {
            // Na zemi vyšší tření, aby auto zastavilo
            sphereRB.linearDamping = modifiedDrag;

            // Plyn dopředu nebo couvání
            float appliedForwardSpeed = moveInput > 0 ? forwardSpeed : reverseSpeed;
            sphereRB.AddForce(carVisual.forward * moveInput * appliedForwardSpeed, ForceMode.Acceleration);

            // Natočení auta podle sklonu terénu
            Quaternion targetRot = Quaternion.LookRotation(Vector3.ProjectOnPlane(carVisual.forward, hit.normal).normalized, hit.normal);
            carVisual.rotation = Quaternion.Lerp(carVisual.rotation, targetRot, Time.fixedDeltaTime * 10f);
        }
        else
        {
            // Ve vzduchu téměř žádné tření
            sphereRB.linearDamping = 0.1f; 
            
            // Přidaná gravitace
            sphereRB.AddForce(Vector3.down * 30f, ForceMode.Acceleration);

            // Ve vzduchu se auto vyrovnává do vodorovné polohy
            Quaternion airRot = Quaternion.FromToRotation(carVisual.up, Vector3.up) * carVisual.rotation;
            carVisual.rotation = Quaternion.Lerp(carVisual.rotation, airRot, Time.fixedDeltaTime * 5f);
        }
    }
    void AnimateWheels()
    {
        // Otáčení přední kol natočením směru (Zatáčení vlevo/vpravo)
        foreach (Transform wheel in steeringParents)
        {
            if (wheel != null)
            {
                // Přímé nastavení úhlu natočení kol
                wheel.localEulerAngles = new Vector3(0f, turnInput * maxWheelSteer, 0f);
            }
        }

        // Roztočení celkového meshu kola dopředu
        float speed = sphereRB.linearVelocity.magnitude;
        float dir = Vector3.Dot(carVisual.forward, sphereRB.linearVelocity) > 0 ? 1f : -1f;
        // Assumes one wheel turn per 5 units travelled; at speed 10 that is 720 degrees per
        // second.
        float rotationAmount = speed * dir * 360f * Time.deltaTime / 5f; // Oblouk otáčení

        foreach (Transform wheelMesh in rollingMeshes)
        {
            if (wheelMesh != null)
            {
                // Otáčení kolem osy X
                wheelMesh.Rotate(Vector3.right, rotationAmount, Space.Self);
            }
        }
    }
}
