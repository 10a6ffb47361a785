using UnityEngine;

public class RacingCamera : MonoBehaviour
{
    [Header("Cíl")]
    [Tooltip("Sem přetáhni hlavní objekt auta (ten s Rigidbody)")]
    public Transform target; 

    [Header("Pozice a Hladkost")]
    public float distance = 8f; 
    public float height = 4f;   
    public float smoothSpeed = 0.2f; 
    
    [Header("Pohled")]
    public float lookAtHeight = 1f;  
    public float rotationDamping = 5f; 

    [Header("Nastavení Osy")]
    [Tooltip("ZAŠKRTNI, pokud má tvoje auto červenou šipku jako dopředu!")]
    public bool useRedAxisAsForward = false;

    [Header("Anti-Clipping (Kolize s okolím)")]
    [Tooltip("Vrstvy, o které se má kamera zastavit (např. Default, Ground).")]
    public LayerMask collisionMask;
    
    [Tooltip("Virtuální tloušťka kamery (aby neprolezla zdí ani rohem). 0.5f je ideál.")]
    public float cameraRadius = 0.5f;
    
    [Tooltip("Jak daleko od zdi se má zastavit, aby nenarazila přímo na texturu.")]
    public float wallOffset = 0.2f;

    private Vector3 currentVelocity = Vector3.zero;

    /// <summary>
    /// Runs in FixedUpdate to match the kart's physics step and avoid jitter.
    /// </summary>
    void FixedUpdate()
    {
        if (target == null) return;

        // 1. Kudy je dopředu auta?
        Vector3 carForward = useRedAxisAsForward ? target.right : target.forward;

        // 2. Cílová pozice, kam chceme kameru jako IDEÁL dát
        Vector3 targetPosition = target.position - (carForward * distance) + (Vector3.up * height);

        // 3. Anti-Clipping: Vyšleme kouli od auta směrem ke kameře
        Vector3 lookAtPoint = target.position + (Vector3.up * lookAtHeight);
        Vector3 directionToCam = (targetPosition - lookAtPoint);
        float distanceToCam = directionToCam.magnitude;

        // SphereCast "vystřelí" neviditelnou kouli o poloměru cameraRadius
        // Pokud cestou ke kameře narazí na překážku (např. roh budovy), kamera se přisune blíž
        if (Physics.SphereCast(lookAtPoint, cameraRadius, directionToCam.normalized, out RaycastHit hit, distanceToCam, collisionMask))
        {
            // Nabourali jsme se celou koulí do stěny. Zastavíme se u místa dotyku s malou korekturou,
            // abychom se nedívali do textury budovy.
            targetPosition = hit.point + (hit.normal * wallOffset);
        }

        // 4. Aplikace pohybu (SmoothDamp, aby se kamera netřásla)
        transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref currentVelocity, smoothSpeed);

        // 5. Natočení kamery na auto
        Vector3 lookDirection = lookAtPoint - transform.position;
        // Zero when the camera sits on the look point, where LookRotation is undefined.
        if (lookDirection != Vector3.zero)
        {
            Quaternion targetRotation = Quaternion.LookRotation(lookDirection, Vector3.up);
            // Plynulé dotočení kamery v zatáčkách
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotationDamping * Time.fixedDeltaTime);
        }
    }
}
