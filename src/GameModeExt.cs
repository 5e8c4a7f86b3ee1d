public static class GameModeExt
{
    /// <summary>
    /// The mode's display name, used in the share texts.
    /// </summary>
    public static string GetName(this GameMode mode)
    {
        switch (mode)
        {
            case GameMode.Normal:
                return "ノーマルゲーム";
            case GameMode.Special:
                return "スペシャルゲーム";
            case GameMode.Challenge:
                return "チャレンジゲーム";
            case GameMode.Event1:
                return "喫茶876モード";
            default:
                return string.Empty;
        }
    }
}
