// Plain stand-in for the niconico (video site) wrapper: the app is not being broadcast there.
public static class NicoNicoUtility
{
    public static bool isPublishing;

    public static void NicoNicoMainMenuButton() { }
}
