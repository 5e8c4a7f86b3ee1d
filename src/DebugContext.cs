/// <summary>
/// Debug overrides; RoundManager and GameManager read them only while GlobalSetting.isDebug.
/// </summary>
public static class DebugContext
{
    // -1 は差し替えなし
    public static int stageId = -1;
    // リザルトの代わりに読み込むシーン名
    public static string interceptToResult;
    public static bool dontSuspendPause;
}
