// Stand-ins for the in-app billing plugin (Google Play billing and the iOS StoreKit) and its
// native dialogs. No store is reached: the store answers unpaid, on the next frame, never inside the call.
// Android: billing setup and product details succeed with nothing owned; purchase and consume fail.
// iOS: loadStore connects; a buy fails with an error text; a restore fails. Dialogs log their text.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CEvent
{
    public string name;
    public object data;
}

public class EventDispatcher : MonoBehaviour
{
    readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();
    readonly List<KeyValuePair<int, CEvent>> later = new List<KeyValuePair<int, CEvent>>();

    List<Delegate> For(string eventName)
    {
        if (!listeners.ContainsKey(eventName)) listeners[eventName] = new List<Delegate>();
        return listeners[eventName];
    }

    public void addEventListener(string eventName, Action<CEvent> listener) { For(eventName).Add(listener); }
    public void addEventListener(string eventName, Action listener) { For(eventName).Add(listener); }
    public void removeEventListener(string eventName, Action<CEvent> listener) { For(eventName).Remove(listener); }
    public void removeEventListener(string eventName, Action listener) { For(eventName).Remove(listener); }

    public void dispatch(string eventName, object data)
    {
        CEvent e = new CEvent { name = eventName, data = data };
        foreach (Delegate d in For(eventName).ToArray())
        {
            if (d is Action<CEvent>) ((Action<CEvent>)d)(e);
            else ((Action)d)();
        }
    }

    // The answer goes out on a later frame.
    protected void answer(string eventName, object data)
    {
        later.Add(new KeyValuePair<int, CEvent>(Time.frameCount, new CEvent { name = eventName, data = data }));
    }

    void Update()
    {
        List<KeyValuePair<int, CEvent>> due = later.FindAll(p => p.Key < Time.frameCount);
        later.RemoveAll(p => p.Key < Time.frameCount);
        foreach (KeyValuePair<int, CEvent> p in due)
        {
            Debug.Log("Store answers " + p.Value.name);
            dispatch(p.Value.name, p.Value.data);
        }
    }
}

public class SA_Singleton<T> : EventDispatcher where T : EventDispatcher, new()
{
    static T held;

    public static T instance
    {
        get
        {
            if (held == null || GameObject.Find(typeof(T).Name) != held.gameObject)
                held = new GameObject(typeof(T).Name).AddComponent<T>();
            return held;
        }
    }
}

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class BillingResult
{
    public bool isSuccess;
    public GooglePurchaseTemplate purchase;
}

public class AndroidInventory
{
    public readonly List<string> purchased = new List<string>();
    public bool IsProductPurchased(string SKU) { return purchased.Contains(SKU); }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public readonly AndroidInventory inventory = new AndroidInventory();

    public void addProduct(string SKU) { Debug.Log("Billing: addProduct " + SKU); }
    public void loadStore(string base64EncodedPublicKey) { answer("on_billing_setup_finished", new BillingResult { isSuccess = true }); }
    public void retrieveProducDetails() { answer("on_retrieve_produc_finished", new BillingResult { isSuccess = true }); }

    public void purchase(string SKU)
    {
        Debug.Log("Billing: purchase " + SKU);
        answer("on_product_purchased", new BillingResult { purchase = new GooglePurchaseTemplate { SKU = SKU } });
    }

    public void consume(string SKU)
    {
        Debug.Log("Billing: consume " + SKU);
        answer("on_product_consumed", new BillingResult { purchase = new GooglePurchaseTemplate { SKU = SKU } });
    }
}

public class IOSStoreKitResponse
{
    public string productIdentifier;
    public string error;
}

public class IOSStoreKitVerificationResponse
{
    public int status;
}

public class IOSInAppPurchaseManager : SA_Singleton<IOSInAppPurchaseManager>
{
    public void addProductId(string productId) { Debug.Log("StoreKit: addProductId " + productId); }
    public void loadStore() { answer("store_kit_initialized", null); }

    public void buyProduct(string productId)
    {
        Debug.Log("StoreKit: buyProduct " + productId);
        answer("transaction_failed", new IOSStoreKitResponse { productIdentifier = productId, error = "Payment not made: no App Store here" });
    }

    public void restorePurchases() { answer("restore_transaction_failed", null); }
}

public static class AndroidMessage
{
    public static void Create(string title, string message) { Debug.Log("Android dialog: " + title + ": " + message); }
}

public static class IOSNativePopUpManager
{
    public static void showMessage(string title, string message) { Debug.Log("iOS popup: " + title + ": " + message); }
}
