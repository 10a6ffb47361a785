using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Node in a directed track graph; several next nodes form a branch.
/// </summary>
public class WaypointNode : MonoBehaviour
{
    [Header("Následující body")]
    [Tooltip("Seznam bodů, které mohou následovat. Pokud je tu víc než jeden, bot si vybere.")]
    public List<WaypointNode> nextNodes; // Pole možných navazujících bodů

    // Funkce na výběr náhodného bodu z možných
    public WaypointNode GetNextNode()
    {
        // An empty list yields null, which ends the route for bots using it.
        if (nextNodes.Count == 0) return null;
        if (nextNodes.Count == 1) return nextNodes[0];

        // Když je větev, vybere náhodně jednu z cest
        int randomIndex = Random.Range(0, nextNodes.Count);
        return nextNodes[randomIndex];
    }

    // Vizualizace trati přímo ve scéně v Editoru (aby ses v tom neztratil)
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        foreach(WaypointNode node in nextNodes)
        {
            if (node != null)
            {
                // Nakreslí azurové čárky mezi body
                Gizmos.DrawLine(transform.position, node.transform.position);
            }
        }
    }
}
