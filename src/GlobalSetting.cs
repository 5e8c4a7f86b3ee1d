/// <summary>
/// Build-wide settings. Static fields, so that a test may switch debug on.
/// </summary>
public static class GlobalSetting
{
    public static bool isDebug = false;
    public static int frameCount = 60;
    // 先読みしておくステージ数
    public static int preLoadRound = 1;
}
