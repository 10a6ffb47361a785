using UnityEngine;

public class CaveTrigger : MonoBehaviour
{
    [Header("Propojení")]
    [Tooltip("Sem přijde WeatherManager. Pokud zapomeneš, skript si ho najde sám.")]
    public WeatherManager weatherManager;
    
    [Tooltip("Přetáhni sem objekt s efektem deště (např. Rain 1 z tvého screenshotu).")]
    public GameObject rainParticles;

    void Start()
    {
        // Pokud to zapomeneš přetáhnout do Inspektora, najdeme WeatherManager sami
        if (weatherManager == null)
        {
            weatherManager = FindObjectOfType<WeatherManager>();
            if (weatherManager == null)
            {
                Debug.LogWarning("[CAVE TRIGGER] Pozor, ve scéně chybí WeatherManager!");
            }
        }
    }

    /// <summary>
    /// Only colliders tagged Player switch rain, and off on entry is unconditional.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        // Zkontroluje, jestli collider, který do zóny vjel, je hráč
        if (other.CompareTag("Player"))
        {
            // Pokud existují částice deště, vypnout je
            if (rainParticles != null)
            {
                rainParticles.SetActive(false);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Zkontroluje, jestli se hráč z jeskyně vrací ven na trať
        if (other.CompareTag("Player"))
        {
            // Déšť se zapíná jen tehdy, když je na trati nastavené počasí Déšť
            if (weatherManager != null && weatherManager.currentWeather == WeatherType.Rain && rainParticles != null)
            {
                // Zapni vizuální efekt (déšť)
                rainParticles.SetActive(true);
            }
        }
    }
}
