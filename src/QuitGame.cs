using UnityEngine;

public class QuitGame : MonoBehaviour
{
    private void Update()
    {
        // Kontrola, zda byla stisknuta klávesa Esc
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Vypínám hru...");
            
            // Ukončí aplikaci
            Application.Quit();
        }
    }
}
