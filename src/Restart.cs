using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Restart : MonoBehaviour
{
    // Funkce se zavolá sama přes Unity Event System (Canvas)
    private void OnRestart()
    {
        // Obnoví aktuální načtenou scénu
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
