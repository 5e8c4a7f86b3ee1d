/// <summary>
/// The name is part of the rarity sprite's path (PlayerRarityEx).
/// </summary>
public enum PlayerRarity
{
    Normal,
    Rare,
    SuperRare,
}
