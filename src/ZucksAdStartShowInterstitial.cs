/*
 * Calls the inherited ShowInterstitial on Start and HideInterstitial when this object is
 * destroyed.
 */
using UnityEngine;

public class ZucksAdStartShowInterstitial : ZucksAdNetworkInterstitial
{
    void Start()
    {
        ShowInterstitial();
    }

    void OnDestroy()
    {
        HideInterstitial();
    }
}
