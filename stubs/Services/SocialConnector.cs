// Plain stand-in for the phone's share sheet: Share records what was shared.
public static class SocialConnector
{
    public static string lastText, lastUrl, lastImagePath;

    public static void Share(string text, string url, string imagePath)
    {
        lastText = text;
        lastUrl = url;
        lastImagePath = imagePath;
    }
}
