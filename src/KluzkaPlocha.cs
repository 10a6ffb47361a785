using UnityEngine;

public class KluzkaPlocha : MonoBehaviour
{
    [Tooltip("Jak moc to bude klouzat? (Běžně je 15, bahno/led dej na 2 nebo 3)")]
    public float mudNormalGrip = 2f;
    [Tooltip("Jak moc to bude klouzat v driftu? (Běžně 2.5, dej 0.5)")]
    public float mudDriftGrip = 0.5f;

    // Co se stane, když do plochy vjede auto
    private void OnTriggerEnter(Collider other)
    {
        // Searched in parents so a child collider of the kart still finds its Player.
        Player carPlayer = other.GetComponentInParent<Player>();
        if (carPlayer != null)
        {
            // Auto s upgradem Ještěrka bahno neovlivní
            Upgrade_Jesterka lizard = carPlayer.GetComponent<Upgrade_Jesterka>();
            if (lizard != null && lizard.hasUpgrade)
            {
                Debug.Log("Ještěrka proklouzla bahnem bez ztráty kytičky!");
            }
            else
            {
                carPlayer.normal_grip = mudNormalGrip;
                carPlayer.drift_grip = mudDriftGrip;
            }
        }
    }

    // Co se stane, když auto z plochy vyjede (nastaví se grip zpátky)
    private void OnTriggerExit(Collider other)
    {
        Player carPlayer = other.GetComponentInParent<Player>();
        if (carPlayer != null)
        {
            Upgrade_Jesterka lizard = carPlayer.GetComponent<Upgrade_Jesterka>();
            if (lizard == null || !lizard.hasUpgrade)
            {
                // Zpět na asfalt (předpokládáme výchozí hodnoty 15 a 2.5)
                carPlayer.normal_grip = 15f;
                carPlayer.drift_grip = 2.5f;
            }
        }
    }
}
