/*
 * Empty component; its Start and Update do nothing.
 */
using UnityEngine;

public class SphereWeatherManager : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
