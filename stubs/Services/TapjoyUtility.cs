// Plain stand-in for the Tapjoy offer-wall wrapper: no placement is ever ready, and nothing is kept.
public static class TapjoyUtility
{
    public static void Init() { }
    public static bool CheckReadyAppLaunch() { return false; }
    public static void ShowAppLaunch() { }
    public static void SetHighestNormalRound(int round) { }
    public static void SetNormalCount(int count) { }
    public static void SetSpecialCount(int count) { }
}
