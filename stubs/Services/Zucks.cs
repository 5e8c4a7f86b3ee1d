// Plain stand-in for the Zucks ad SDK: banners and interstitials keep only whether they are shown.
using UnityEngine;

// The game imports this namespace but uses nothing from it; a namespace reaches another assembly only
// with a type in it.
namespace ZucksAd
{
    static class Sdk
    {
    }
}

public enum BannerPosition
{
    TopCenter,
    MiddleCenter,
    BOTTOM_CENTER,
    OFFSET
}

public class ZucksAdNetworkBanner : MonoBehaviour
{
    public BannerPosition[] Position;

    public bool isShown { get; private set; }

    public void Show() { isShown = true; }
    public void ShowRelative() { isShown = true; }
    public void ShowRelative(int x, int y, string id) { isShown = true; }
    public void Hide() { isShown = false; }
}

public class ZucksAdNetworkInterstitial : MonoBehaviour
{
    public bool isShown { get; private set; }

    public void ShowInterstitial() { isShown = true; }
    public void ShowInterstitial(string id, object listener) { isShown = true; }
    public void HideInterstitial() { isShown = false; }
}
