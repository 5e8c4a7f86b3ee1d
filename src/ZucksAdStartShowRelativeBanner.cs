/*
 * Calls the inherited ShowRelative on Start and Hide when this object is destroyed.
 */
using UnityEngine;

public class ZucksAdStartShowRelativeBanner : ZucksAdNetworkBanner
{
    void Start()
    {
        ShowRelative();
    }

    void OnDestroy()
    {
        Hide();
    }
}
