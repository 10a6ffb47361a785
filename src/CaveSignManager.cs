/*
 * Shows the upgrade offered at each cave entrance by putting the matching animal sprite on the
 * left and right signs; an unassigned renderer is skipped.
 */
using UnityEngine;

public class CaveSignManager : MonoBehaviour
{
    [Header("Cedule u vchodů (SpriteRenderers)")]
    public SpriteRenderer leftSign;
    public SpriteRenderer rightSign;

    [Header("Ikonky Zvířat")]
    public Sprite houndSprite;
    public Sprite lizardSprite;
    public Sprite boarSprite; // Prase

    public void UpdateSigns(UpgradeType leftType, UpgradeType rightType)
    {
        if (leftSign != null) leftSign.sprite = GetSprite(leftType);
        if (rightSign != null) rightSign.sprite = GetSprite(rightType);
    }

    private Sprite GetSprite(UpgradeType type)
    {
        switch (type)
        {
            case UpgradeType.Hound: return houndSprite;
            case UpgradeType.Lizard: return lizardSprite;
            case UpgradeType.Boar: return boarSprite;
            // Any other value, such as None, gives no sprite, so that sign shows nothing.
            default: return null;
        }
    }
}
