/*
 * Puts the Android billing singleton behind static events. SetUp must run first: it registers
 * billing callbacks, loads the item list from an XML resource into name- and id-keyed maps,
 * registers each id, reloads pending consumables and connects. A successful connection starts a
 * product fetch, whose callback fills prices, settles pending consumables, marks the list received
 * and replays a queued restore or purchase. MakePurchase and RestorePurchase start connecting or
 * fetching when those steps have not finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PurchaseManager
{
    public static event Action<string> PurchchaseDone_Event;
    public static event Action PurchaseFailed_Event;
    public static event Action PurchaseCancelled_Event;
    public static event Action ProductsLoaded_Event;
    public static event Action ProductsLoadFailed_Event;
    public static event Action RestorKu_Event;
    public static event Action RestorNotKu_Event;
    public static event Action<List<string>> RestorUnlock_Event;
	
    /// <summary>
    /// Items keyed by name; _idToName maps each store id back to that name, and both are built once
    /// in SetUp.
    /// </summary>
    public static Dictionary<string, PurchaseItem> purchaseItems { get; private set; }

    private const string PUBLIC_KEY = "YOUR_BILLING_PUBLIC_KEY";

    private static Dictionary<string, string> _idToName;
    private static bool _isProductListReceived;
    /// <summary>
    /// Set when a restore had to wait for connection or products; the product callback replays it
    /// once.
    /// </summary>
    private static bool _queuedRestore;
    /// <summary>
    /// One purchase name waiting on the product list; string.Empty means none, and a newer call
    /// overwrites it.
    /// </summary>
    private static string _queuedPurchase = string.Empty;
    /// <summary>
    /// Ids of consumables bought but not yet confirmed consumed, mirrored in SaveManager so they
    /// outlive a restart.
    /// </summary>
    private static List<string> _cashed;
    private static bool _isBillingConnected;

    public static bool isProductListReceived { get { return _isProductListReceived; } }

    public static void SetUp()
    {
        Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_purchased", OnProductPurchased);
        Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_consumed", OnProductConsumed);
        Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_retrieve_produc_finished", OnRetriveProductsFinised);
        Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_billing_setup_finished", OnBillingConnected);

        TextAsset textAsset = Resources.Load<TextAsset>("Data/" + GlobalConfig.PURHASE_DB_PATH);
        var itms = FileEditor.LoadFromXml<PurchaseItem[]>(textAsset);
        // ToDictionary throws on a repeated key, so names, and on the next line ids, must be
        // unique in the data file.
        purchaseItems = itms.ToDictionary(itm => itm.name, itm => itm);
        _idToName = purchaseItems.ToDictionary(kvp => kvp.Value.id, kvp => kvp.Key);

        foreach (var itm in purchaseItems.Values)
            Singleton<AndroidInAppPurchaseManager>.instance.addProduct(itm.id);

        // Reloads ids saved as pending in an earlier session so they can be settled once the
        // inventory arrives.
        _cashed = new List<string>(purchaseItems.Count);
        foreach (var itm in purchaseItems.Values)
            if (SaveManager.GetAndroidPurchItm(itm.id))
                _cashed.Add(itm.id);

        Singleton<AndroidInAppPurchaseManager>.instance.loadStore(PUBLIC_KEY);

        PurchaseProcessor.SetUp();
    }

    public static void Terminate()
    {
        PurchaseProcessor.Terminate();
    }

    public static void LoadProducts()
    {
        Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
    }

    public PurchaseItem GetProductById(string id)
    {
        if (_idToName.ContainsKey(id))
        {
            string product = _idToName[id];
            if (purchaseItems.ContainsKey(product))
                return purchaseItems[product];
        }
        else return null;

        return null;
    }

    public static void MakePurchase(string purchaseName, int quantity = 1)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (PurchaseFailed_Event != null)
                PurchaseFailed_Event();

            return;
        }

        // Without a connection this call only starts connecting; the purchase is not queued.
        if (!_isBillingConnected)
        {
            Singleton<AndroidInAppPurchaseManager>.instance.loadStore(PUBLIC_KEY);
            return;
        }

        if (!_isProductListReceived)
        {
            // After a successful product fetch, OnRetriveProductsFinised calls MakePurchase with
            // this name.
            _queuedPurchase = purchaseName;
            LoadProducts();
            return;
        }

        if (purchaseItems.ContainsKey(purchaseName))
        {
            // An owned non-consumable is reported done again without buying; an owned consumable
            // is consumed, and OnProductConsumed then reports it. An unknown name raises no event.
            if (Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(purchaseItems[purchaseName].id))
            {
                if (!purchaseItems[purchaseName].consumable)
                {
                    if (PurchchaseDone_Event != null)
                        PurchchaseDone_Event(purchaseName);
                    return;
                }
                else
                    Singleton<AndroidInAppPurchaseManager>.instance.consume(purchaseItems[purchaseName].id);
            }
            else
                Singleton<AndroidInAppPurchaseManager>.instance.purchase(purchaseItems[purchaseName].id);
        }
    }

    public static void RestorePurchase()
    {
        AnalyticsManager.LogEventSimple("Restore purchases", false);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (RestorNotKu_Event != null)
                RestorNotKu_Event();
            return;
        }

        if (!_isBillingConnected)
        {
            _queuedRestore = true;
            Singleton<AndroidInAppPurchaseManager>.instance.loadStore(PUBLIC_KEY);
            return;
        }

        if (!_isProductListReceived)
        {
            _queuedRestore = true;
            LoadProducts();
            return;
        }

        if (_isProductListReceived)
        {
            // Only non-consumables are restored, mapped from SKU back to item name;
            // RestorUnlock_Event follows RestorKu_Event and fires only for a non-empty list.
            List<string> forRestore = new List<string>(Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases.Count);
            foreach (var itm in Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases)
                if (!purchaseItems[_idToName[itm.SKU]].consumable)
                    forRestore.Add(_idToName[itm.SKU]);

            if (RestorKu_Event != null)
                RestorKu_Event();

            if (forRestore.Count > 0 && RestorUnlock_Event != null)
                RestorUnlock_Event(forRestore);

            return;
        }

        if (RestorNotKu_Event != null)
            RestorNotKu_Event();
    }

    /// <summary>
    /// A bought consumable is first marked pending in _cashed and in saves, then consumed, and its
    /// done event comes from OnProductConsumed. A non-consumable reports done at once, with success
    /// logged only when the event has listeners.
    /// </summary>
    private static void OnProductPurchased(CEvent e)
    {
        var result = e.data as BillingResult;
        if (result.isSuccess)
        {
            string id = result.purchase.SKU;

            if (purchaseItems[_idToName[id]].consumable)
            {
                _cashed.Add(id);
                SaveManager.SaveAndroidPurchItm(id, true);
                Singleton<AndroidInAppPurchaseManager>.instance.consume(id);
            }
            else
            {
                if (PurchchaseDone_Event != null)
                {
                    AnalyticsManager.LogPurchaseSuccessful(id);
                    PurchchaseDone_Event(_idToName[id]);
                }
            }
        }
        else
        {
            if (result.response == -1005 || result.response == 1)   //user cancelled
            {
                AnalyticsManager.LogPurchaseCancelled(result.message);
                if (PurchaseCancelled_Event != null)
                    PurchaseCancelled_Event();
            }
            else
            {
                AnalyticsManager.LogPurchaseFailed(result.message);
                if (PurchaseFailed_Event != null)
                    PurchaseFailed_Event();
            }
        }
    }

    private static void OnProductConsumed(CEvent e)
    {
        BillingResult result = e.data as BillingResult;
        if (result.isSuccess)
            OnProductConsumedHelp(result.purchase.SKU);
        else
        {
            AnalyticsManager.LogPurchaseFailed(result.message);
            if (PurchaseFailed_Event != null)
                PurchaseFailed_Event();
        }
    }

    /// <summary>
    /// Clears the pending mark in saves and memory, then reports the item by name; runs after a
    /// confirmed consume and for a pending id the store no longer lists as owned.
    /// </summary>
    private static void OnProductConsumedHelp(string id)
    {
        SaveManager.SaveAndroidPurchItm(id, false);
        if (_cashed.Contains(id))
            _cashed.Remove(id);

        if (PurchchaseDone_Event != null)
        {
            AnalyticsManager.LogPurchaseSuccessful(id);
            PurchchaseDone_Event(_idToName[id]);
        }
    }

    private static void OnRetriveProductsFinised(CEvent e)
    {
        BillingResult result = e.data as BillingResult;
        if (result.isSuccess)
        {
            // Products missing from the local data are skipped; each known one gets the store
            // price, also saved for use when a later fetch fails.
            foreach (var product in Singleton<AndroidInAppPurchaseManager>.instance.inventory.products)
            {
                if (!_idToName.ContainsKey(product.SKU)) continue;

                var purchase = purchaseItems[_idToName[product.SKU]];

                purchase.formattedPrice = product.price;

                SaveManager.SavePrice(purchase.name, product.price);
            }

            // Loops over a copy because OnProductConsumedHelp removes ids from _cashed. With
            // pending {a, b}, a still owned and consumable is consumed again, while b no longer
            // owned is reported done at once.
            var cashedCopy = _cashed.ToArray();
            foreach (string id in cashedCopy)
            {
                if (Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(id))
                {
                    if (purchaseItems[_idToName[id]].consumable)
                        Singleton<AndroidInAppPurchaseManager>.instance.consume(id);
                }
                else
                    OnProductConsumedHelp(id);
            }

            // Set before the replays below so RestorePurchase and MakePurchase take their normal
            // path instead of fetching again.
            _isProductListReceived = true;

            if (_queuedRestore)
            {
                _queuedRestore = false;
                RestorePurchase();
            }

            if (_queuedPurchase != string.Empty)
            {
                PurchaseManager.MakePurchase(_queuedPurchase);
                _queuedPurchase = string.Empty;
            }
            else
                if (ProductsLoaded_Event != null)
                    ProductsLoaded_Event();
        }
        else
        {
            _isProductListReceived = false;
            // On a failed fetch, prices fall back to the last saved values.
            foreach (var purchase in purchaseItems.Values)
                purchase.formattedPrice = SaveManager.GetPrice(purchase.name);

            if (ProductsLoadFailed_Event != null)
                ProductsLoadFailed_Event();
        }
    }

    private static void OnBillingConnected(CEvent e)
    {
        BillingResult result = e.data as BillingResult;
        // A failed connection leaves _isBillingConnected false, so the next purchase or restore
        // tries to connect again.
        if (result.isSuccess)
        {
            _isBillingConnected = true;
            Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
        }
    }
}
