/// <summary>
/// The game's modes. Event1 is the hidden mode opened from the title.
/// </summary>
public enum GameMode
{
    Normal,
    Special,
    Challenge,
    Event1,
}
