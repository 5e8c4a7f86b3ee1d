/// <summary>
/// Stage item kinds; Things.Item scores each 100 × (value + 1), but Coin 100.
/// </summary>
public enum ItemID
{
    Radio,
    Television,
    Computer,
    MonaLisa,
    Safe,
    Coin,
}
