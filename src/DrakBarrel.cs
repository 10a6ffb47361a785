using UnityEngine;

/// <summary>
/// Barrel that knocks out the racer it hits, destroys obstacles and then destroys itself.
/// </summary>
public class DrakBarrel : MonoBehaviour
{
    void OnCollisionEnter(Collision col)
    {
        // Zasažený jezdec dostane knockout
        Player player = col.gameObject.GetComponent<Player>();
        if (player != null && !player.isKnockedOut)
        {
            // The coroutine runs on the player so it survives the barrel being destroyed.
            player.StartCoroutine(player.ApplyKnockout());
        }

        // Sud zničí překážku, do které narazí
        if (col.gameObject.layer == LayerMask.NameToLayer("Prekazka"))
        {
            Destroy(col.gameObject);
        }

        // Sud se po nárazu zničí
        Destroy(gameObject);
    }
}
