/*
 * Calls the inherited Show on Start and Hide when this object is destroyed.
 */
using UnityEngine;

public class ZucksAdStartShowBanner : ZucksAdNetworkBanner
{
    void Start()
    {
        Show();
    }

    void OnDestroy()
    {
        Hide();
    }
}
