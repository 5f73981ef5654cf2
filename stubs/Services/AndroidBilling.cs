// Stands in for the Android Native plug-in's Google Play billing (AndroidInAppPurchaseManager,
// AndroidNativeSettings, BillingResult, GoogleProductTemplate, GooglePurchaseTemplate). The store
// sets up and lists the products added (price 0, none owned) but takes no payment: a purchase
// answers unpaid, unless a test called MarkNextPurchasePaid() just before. Answers come on the
// next frame, as the plug-in's come back from the device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class AndroidNativeSettings
{
    private static readonly AndroidNativeSettings _instance = new AndroidNativeSettings();
    public static AndroidNativeSettings Instance { get { return _instance; } }

    public string base64EncodedPublicKey = string.Empty;
}

public class GoogleProductTemplate
{
    public string SKU;
    public float Price;
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public string orderId;
    public string signature;
    public string originalJson;
}

public class BillingResult
{
    // Google Play billing response codes.
    public const int OK = 0;
    public const int USER_CANCELED = 1;
    public const int ITEM_ALREADY_OWNED = 7;
    public const int ITEM_NOT_OWNED = 8;

    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        this.response = response;
        this.message = message;
        this.purchase = purchase;
    }

    public bool isSuccess { get { return response == OK; } }
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

    public bool IsProductPurchased(string SKU)
    {
        return Purchases.Exists(p => p.SKU == SKU);
    }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;

    private static bool nextPurchasePaid;
    private static int orderCount;

    private readonly List<string> skus = new List<string>();
    public AndroidInventory Inventory = new AndroidInventory();

    public static AndroidInAppPurchaseManager Client { get { return Instance; } }

    /// <summary>For tests only: the next Purchase (just that one) is paid and succeeds.</summary>
    public static void MarkNextPurchasePaid()
    {
        nextPurchasePaid = true;
    }

    public void AddProduct(string SKU)
    {
        if (!skus.Contains(SKU)) skus.Add(SKU);
    }

    public void LoadStore(string base64EncodedPublicKey)
    {
        // The key is neither kept nor checked, and setup always answers OK. Google Play billing
        // can fail to set up and uses that key to verify purchase signatures.
        Later(() => ActionBillingSetupFinished, new BillingResult(BillingResult.OK, "Setup successful."));
    }

    public void RetrieveProducDetails()
    {
        Inventory.Products = skus.ConvertAll(s => new GoogleProductTemplate { SKU = s, Price = 0 });
        Later(() => ActionRetrieveProducsFinished, new BillingResult(BillingResult.OK, "Inventory refresh done."));
    }

    public void Purchase(string SKU)
    {
        BillingResult result;
        if (Inventory.IsProductPurchased(SKU))
        {
            result = new BillingResult(BillingResult.ITEM_ALREADY_OWNED, "Item already owned: " + SKU);
        }
        else if (!nextPurchasePaid)
        {
            Debug.Log("Billing: no payment on this machine, " + SKU + " not bought");
            // An unpaid purchase comes back as USER_CANCELED, which Google Play gives when the
            // user backs out of the purchase flow.
            result = new BillingResult(BillingResult.USER_CANCELED, "Not paid.");
        }
        else
        {
            nextPurchasePaid = false;
            GooglePurchaseTemplate p = new GooglePurchaseTemplate { SKU = SKU, orderId = "GPA.0000-" + (++orderCount) };
            p.originalJson = "{\"orderId\":\"" + p.orderId + "\",\"productId\":\"" + SKU + "\",\"purchaseTime\":"
                + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ",\"purchaseState\":0}";
            // This is a SHA-256 hash of the JSON, not the RSA signature Google Play gives, so it
            // will not verify against the app's public key.
            p.signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(p.originalJson)));
            Inventory.Purchases.Add(p);
            result = new BillingResult(BillingResult.OK, "Purchase successful.", p);
        }
        Later(() => ActionProductPurchased, result);
    }

    public void Consume(string SKU)
    {
        GooglePurchaseTemplate p = Inventory.Purchases.Find(x => x.SKU == SKU);
        BillingResult result;
        if (p == null)
        {
            result = new BillingResult(BillingResult.ITEM_NOT_OWNED, "Item not owned: " + SKU);
        }
        else
        {
            Inventory.Purchases.Remove(p);
            result = new BillingResult(BillingResult.OK, "Consume successful.", p);
        }
        Later(() => ActionProductConsumed, result);
    }

    public void consume(string SKU)
    {
        Consume(SKU);
    }

    // The event is read when the answer arrives, so handlers added right after the call get it.
    private void Later(Func<Action<BillingResult>> handlers, BillingResult result)
    {
        StartCoroutine(Answer(handlers, result));
    }

    private IEnumerator Answer(Func<Action<BillingResult>> handlers, BillingResult result)
    {
        yield return null;
        handlers()?.Invoke(result);
    }
}
