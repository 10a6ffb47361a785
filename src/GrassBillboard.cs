using UnityEngine;

/// <summary>
/// Turns grass to face the camera direction, rotating only around the vertical axis.
/// </summary>
public class GrassBillboard : MonoBehaviour
{
    private Transform camTransform;

    void Start()
    {
        // Cached once; with no MainCamera at Start, the grass never rotates.
        if (Camera.main != null)
        {
            camTransform = Camera.main.transform;
        }
    }

    /// <summary>
    /// LateUpdate runs after the camera moves this frame, so there is no one-frame lag.
    /// </summary>
    void LateUpdate()
    {
        if (camTransform == null) return;

        //Bod ve směru pohledu kamery
        Vector3 lookPoint = transform.position + camTransform.forward;

        //Vynul Y (svislá osa), aby tráva nekláněla do volna
        lookPoint.y = transform.position.y;

        // Otočí trávu podle otočení kamery
        transform.LookAt(lookPoint);
    }
}
