// Stands in for the iOS Native plug-in's StoreKit billing (IOSInAppPurchaseManager,
// ISN_Singleton, ISN_Result, IOSProductTemplate, IOSStoreKitResult, InAppPurchaseState). The game
// never loads the iOS store, so it holds no products and reports nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The plug-in's singleton, the same as the Android plug-in's.</summary>
public abstract class ISN_Singleton<T> : SA_Singleton<T> where T : MonoBehaviour, new()
{
}

public class ISN_Result
{
    public bool IsSucceeded;
}

public enum InAppPurchaseState
{
    Purchased,
    Restored,
    Deferred,
    Failed
}

public class IOSProductTemplate
{
    public string Id;
    public string LocalizedPrice;
}

public class IOSStoreKitResult : ISN_Result
{
    public InAppPurchaseState State;
    public string ProductIdentifier;
    public string Receipt;
}

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
{
    public static event Action<ISN_Result> OnStoreKitInitComplete;

    public List<IOSProductTemplate> Products = new List<IOSProductTemplate>();
}
