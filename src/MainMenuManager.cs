using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour
{
    [Header("UI Panely (Obrazovky)")]
    public GameObject splashStudioPanel;
    public GameObject splashSchoolPanel;
    public GameObject pressAnyKeyPanel;
    public GameObject mainMenuPanel;
    public GameObject modeSelectPanel;
    public GameObject trackSelectPanel;
    public GameObject characterSelectPanel;
    
    [Header("Nastavení Splash Screenů")]
    public float splashDuration = 2.5f; 

    /// <summary>
    /// Set only at the end of the intro, so key presses during splash screens are ignored.
    /// </summary>
    private bool isWaitingForAnyKey = false;

    private void Start()
    {
        // Vše schováme
        HideAllPanels();
        
        // Spustíme naše auto-play Intro hned po zapnutí hry
        StartCoroutine(PlayIntroSequence());
    }

    private void Update()
    {
        // Pokud jsme na obrazovce s nápisem "Stiskni cokoliv pro start", hra čeká :D
        if (isWaitingForAnyKey && Input.anyKeyDown)
        {
            isWaitingForAnyKey = false;
            ShowPanel(mainMenuPanel); // Přepneme do hlavní nabídky
        }
    }

    private IEnumerator PlayIntroSequence()
    {
        // 1. Studio
        splashStudioPanel.SetActive(true);
        yield return new WaitForSeconds(splashDuration);
        splashStudioPanel.SetActive(false);

        // 2. Škola
        splashSchoolPanel.SetActive(true);
        yield return new WaitForSeconds(splashDuration);
        splashSchoolPanel.SetActive(false);

        // 3. Čekání na cokoliv
        pressAnyKeyPanel.SetActive(true);
        isWaitingForAnyKey = true;
    }

    // Tlačítko PLAY v hlavním menu
    public void Btn_PlayClicked()
    {
        ShowPanel(modeSelectPanel);
    }

    // Tlačítka pro výběr módu (1P / Co-op)
    public void Btn_ModeSelected(bool isMultiplayer)
    {
        ShowPanel(trackSelectPanel);
    }

    // Tlačítka pro výběr tratě (1 až 5)
    public void Btn_TrackSelected(int trackIndex)
    {
        ShowPanel(characterSelectPanel);
    }

    // Tlačítka pro výběr postavy
    public void Btn_CharacterSelected(int charIndex)
    {
        StartGame();
    }
    
    // Tlačítka ZPĚT
    public void Btn_BackToMain()
    {
        ShowPanel(mainMenuPanel);
    }

    // Tlačítko QUIT v hlavním menu
    public void Btn_QuitGame()
    {
        // V Editoru nefunguje (musí se to buildnout), tak tam pište info
        Debug.Log("Hra se vypíná...");
        Application.Quit();
    }

    // --------------------------------------------------
    // Help metody sloužící ke skrytí a zobrazení
    // --------------------------------------------------
    private void ShowPanel(GameObject panelToShow)
    {
        HideAllPanels();
        panelToShow.SetActive(true);
    }

    private void HideAllPanels()
    {
        splashStudioPanel.SetActive(false);
        splashSchoolPanel.SetActive(false);
        pressAnyKeyPanel.SetActive(false);
        mainMenuPanel.SetActive(false);
        modeSelectPanel.SetActive(false);
        trackSelectPanel.SetActive(false);
        characterSelectPanel.SetActive(false);
    }

    private void StartGame()
    {
        Debug.Log("Vše vybráno, načítám závodní scénu!");
        
        // POZOR: Scéna "RaceScene" musí být přidaná v File -> Build Settings!
        SceneManager.LoadScene("RaceScene");
    }
}
