// Plain stand-in for the in-app billing wrapper: nothing was ever bought, so a restore restores nothing.
public static class StoreUtility
{
    public static void RestorePurchase() { }
}
