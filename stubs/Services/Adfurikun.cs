// Stands in for the Adfurikun ad plug-in's interstitial: it shows nothing and reports the ad
// closed at once.
using System;
using UnityEngine;

public static class AdfurikunInterstitial
{
    public static void Show(Action onClose)
    {
        Debug.Log("Adfurikun: interstitial (no ad shown) closed");
        if (onClose != null) onClose();
    }
}
