using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SimpleDriftMarks : MonoBehaviour
{
    [Header("Trail Renderery")]
    public TrailRenderer leftTrail;
    public TrailRenderer rightTrail;

    [Header("Nastavení Driftu")]
    public float minDriftAngle = 20f;
    public float minSpeed = 5f;

    [Header("Detekce země")]
    public LayerMask trackLayer;
    public float raycastDistance = 0.5f;
    public Transform groundCheckPoint; // Prázdný GameObject pod autem (u země)

    private Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        SetTrails(false);
    }

    void Update()
    {
        // 1. Pokud nejedeme žádnou rychlostí, nekreslit
        if (rb.linearVelocity.magnitude < minSpeed)
        {
            SetTrails(false);
            return;
        }

        // 2. Zjistit, zda jsme na trati (pomocí Raycastu pod autem)
        bool isGrounded = Physics.Raycast(groundCheckPoint.position, Vector3.down, raycastDistance, trackLayer);
        
        // Vizuální laser pro debug v editoru (červený = nejsme na trati, zelený = stojíme na trati)
        Debug.DrawRay(groundCheckPoint.position, Vector3.down * raycastDistance, isGrounded ? Color.green : Color.red);

        // 3. Zjistit úhel smyku
        float driftAngle = Vector3.Angle(transform.forward, rb.linearVelocity.normalized);

        // Spustí se kreslení pouze pokud stojíme na zemi a auto je výrazně nakloněné
        bool shouldDraw = isGrounded && (driftAngle > minDriftAngle && driftAngle < 100f);

        SetTrails(shouldDraw);
    }

    void SetTrails(bool state)
    {
        // Only the left trail's state is checked; both trails must be assigned.
        if (leftTrail.emitting != state)
        {
            leftTrail.emitting = state;
            rightTrail.emitting = state;
        }
    }
}
