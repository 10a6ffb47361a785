using UnityEngine;

public class CaveUpgradeManager : MonoBehaviour
{
    [Header("Propojení")]
    public WeatherManager weatherManager;

    [Header("Nastavení Losování")]
    [Tooltip("Kolik % šance je, že výběr bude logický podle počasí?")]
    [Range(0, 100)]
    public int smartRollChance = 50;

    [Header("Co je zrovna v jeskyni?")]
    public UpgradeType leftCaveUpgrade;
    public UpgradeType rightCaveUpgrade;

    void Start()
    {
        // Losuje se zpožděním
        Invoke(nameof(RollNewUpgrades), 0.1f);
    }

    // Volá se na startu a po dokončeném kole
    public void RollNewUpgrades()
    {
        // With no weather manager the cave contents stay unchanged.
        if (weatherManager == null) return;

        WeatherType currentW = weatherManager.currentWeather;
        UpgradeType option1 = UpgradeType.None;
        UpgradeType option2 = UpgradeType.None;

        // --- HLEDÁ ROZHODNUTÍ, JESTLI LOGICKÉ, NEBO NAHODILÉ ---
        bool useSmartRoll = (Random.Range(0, 100) < smartRollChance);

        if (useSmartRoll)
        {
            switch (currentW)
            {
                case WeatherType.Rain:
                    option1 = UpgradeType.Lizard; // Voda
                    option2 = UpgradeType.Hound;
                    break;

                case WeatherType.Night:
                    option1 = UpgradeType.Boar;   // Tma
                    option2 = UpgradeType.Hound;
                    break;

                case WeatherType.Clear:
                    option1 = UpgradeType.Hound;
                    option2 = UpgradeType.Lizard;
                    break;
            }
        }
        else
        {
            // 2. NÁHODILÉ LOSOVÁNÍ
            // Vylosuj, co bude na jedné straně v jeskyni
            option1 = (UpgradeType)Random.Range(1, 4);

            // Na obou stranách nesmí být stejný upgrade
            do
            {
                option2 = (UpgradeType)Random.Range(1, 4);
            }
            while (option2 == option1);
        }

        // Náhodně rozhodne, co bude vlevo a co vpravo
        if (Random.value > 0.5f)
        {
            leftCaveUpgrade = option1;
            rightCaveUpgrade = option2;
        }
        else
        {
            leftCaveUpgrade = option2;
            rightCaveUpgrade = option1;
        }
        // Aktualizuje cedule u vchodů, aby hráč věděl, co v jeskyni najde
        CaveSignManager signManager = GetComponent<CaveSignManager>();
        if (signManager != null)
        {
            signManager.UpdateSigns(leftCaveUpgrade, rightCaveUpgrade);
            Debug.Log("<color=green>[JESKYNĚ] Posílám povel cedulím k aktualizaci!</color>");
        }
        else
        {
            Debug.LogError("<color=red>[JESKYNĚ ERROR] Skript CaveSignManager nebyl nalezen na stejném objektu!</color>");
        }
    }
}
