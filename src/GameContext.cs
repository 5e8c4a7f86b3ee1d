/// <summary>
/// State carried across scenes for the current play.
/// </summary>
public static class GameContext
{
    // 動画広告つきコンティニューを出すまでのプレイ回数
    private const int AdContinuePlayCount = 3;

    public static GameMode mode = GameMode.Normal;
    public static int round = 1;
    public static long score;
    public static bool updateHighScore;
    public static bool updateNormalHighRound;
    public static bool buttonLock;
    /// <summary>
    /// Plays started in Normal mode (new game or continue) since the last watched ad or gift.
    /// </summary>
    public static int adContinueCount;
    public static bool startWithHelpItem;
    public static bool hasErrorMessage;
    public static string errorMessage;

    /// <summary>
    /// Whether the result offers the gift button; matches the check in ResultPane.GetBonusCoin.
    /// </summary>
    public static bool CheckBonusCoin(GameMode mode)
    {
        return mode == GameMode.Challenge || SaveData.CheckNextBonusTime();
    }

    /// <summary>
    /// Whether a continue with a video ad is offered: after AdContinuePlayCount plays, and with
    /// checkAdReady only when an ad is ready to play.
    /// </summary>
    public static bool CheckAdContinue(bool checkAdReady = false)
    {
        return adContinueCount >= AdContinuePlayCount && (!checkAdReady || UnityAdsUtility.CheckReady());
    }
}
