/// <summary>
/// Gives each item its Japanese display name for showing on screen.
/// </summary>
public static class ItemIDExt
{
    /// <summary>
    /// The item's display name.
    /// </summary>
    public static string getName(this ItemID id)
    {
        switch (id)
        {
            case ItemID.Radio:
                return "ラジオ";
            case ItemID.Television:
                return "テレビ";
            case ItemID.Computer:
                return "パソコン";
            case ItemID.MonaLisa:
                return "モナリザ";
            case ItemID.Safe:
                return "金庫";
            case ItemID.Coin:
                return "コイン";
            default:
                // An int cast to ItemID with no named member, such as (ItemID)6, lands here and
                // gets an empty name.
                return string.Empty;
        }
    }
}
