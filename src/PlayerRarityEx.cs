/*
 * Loads a rarity badge sprite from Resources by the enum value's name.
 */
using UnityEngine;

public static class PlayerRarityEx {
    public static Sprite GetSprite(this PlayerRarity rarity)
    {
        return Resources.Load<Sprite>("Sprite/Rarity/UI_CharaChange_Rarity" + rarity);
    }
}
