/*
 * Sets up in-app purchasing from the server's shop data and turns completed store purchases into
 * server calls and analytics events. InitializePurchasing registers every currency item and promo,
 * plus the subscription, with the store and keeps name-keyed maps of the server items. The store
 * then calls OnInitialized, which reports owned subscriptions to the server. A Buy method stores
 * the caller's callback and starts a purchase, and ProcessPurchase validates the receipt, picks
 * the server call by product ID and hands it that callback. Controller state is static, so every
 * instance shares one store connection.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class Purchaser : MonoBehaviour, IStoreListener {
    /// <summary>
    /// Store product ID of the subscription; ProcessPurchase compares purchased IDs to it with
    /// ordinal equality.
    /// </summary>
    private static string kProductIDSubscription = "rubies_subscription";

    /// <summary>
    /// Both are set only in OnInitialized, and isInitialized needs both to be non-null.
    /// </summary>
    private static IStoreController m_storeController;
    private static IExtensionProvider m_storeExtensionProvider;

    /// <summary>
    /// Maps a product ID, which is the server item's Name, to that server item so ProcessPurchase
    /// can route a purchase and pass the item on.
    /// </summary>
    private Dictionary<string, ShopItemIngameCurrency> currencyDictionary =  new Dictionary<string, ShopItemIngameCurrency>();
    private Dictionary<string, Promo> promoDictionary = new Dictionary<string, Promo>();

    private static Purchaser _instance;
    public static IStoreController Controller { get { return m_storeController; } }

    /// <summary>
    /// Holds the callback from the latest Buy call, and each Buy overwrites it. It starts as a
    /// no-op, so ProcessPurchase never passes null before any Buy call.
    /// </summary>
    private System.Action<ISFSObject> purchaseCallback = (ISFSObject response) => { };

    public System.Action InitializedCallback;

    /// <summary>
    /// Lazily finds a Purchaser in the scene and caches it in the static field; it stays null if
    /// none exists.
    /// </summary>
    public static Purchaser Instance {
        get {
            if(_instance == null) {
                _instance = FindObjectOfType<Purchaser>();
            }
            return _instance;
        }
    }

    public bool isInitialized {
        get {
            return m_storeController != null && m_storeExtensionProvider != null;
        }
    }

    /// <summary>
    /// Must run after server data is loaded, since every product comes from
    /// SmartFoxConnection.ServerData. Any call after initialization has succeeded returns at once.
    /// </summary>
    public void InitializePurchasing() {
        if (isInitialized) {
            return;
        }

        StandardPurchasingModule module = StandardPurchasingModule.Instance();

        // This debug setting makes the module always use the fake store, with its standard-user
        // UI.
        if (DebugSettings.Asset.FakeStoreAllowed) {
            module.useFakeStoreAlways = true;
            module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
        }

        var builder = ConfigurationBuilder.Instance(module);

        foreach (ShopItemIngameCurrency shopCurrency in SmartFoxConnection.ServerData.ShopIngameCurrency) {
            AddProductToBuilder(builder, shopCurrency.Name, ProductType.Consumable);

            // Add throws on a duplicate name, which stops initialization before
            // UnityPurchasing.Initialize runs.
            currencyDictionary.Add(shopCurrency.Name, shopCurrency);
        }

        AddProductToBuilder(builder, kProductIDSubscription, ProductType.Subscription);

        foreach(Promo promo in SmartFoxConnection.ServerData.Promos.Values) {
            AddProductToBuilder(builder, promo.Name, ProductType.Consumable);

            promoDictionary.Add(promo.Name, promo);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Registers one product ID with per-store IDs formed by suffix. For example,
    /// "rubies_subscription" becomes "rubies_subscription.ios" on the Apple store and
    /// "rubies_subscription.android" on Google Play.
    /// </summary>
    private void AddProductToBuilder(ConfigurationBuilder builder, string productId, ProductType type) {
        builder.AddProduct(productId, type,
            new IDs {
                { productId + ".ios", AppleAppStore.Name },
                { productId + ".android", GooglePlay.Name }
            }
        );
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        Debug.Log("OnInitialized: PASS");

        m_storeController = controller;
        m_storeExtensionProvider = extensions;

        foreach(Product item in controller.products.all) {
            Debug.Log("Looking at item: " + item.definition.id);
            // Only purchasable subscriptions that already carry a receipt are reported, so the
            // server gets each owned subscription's expiry at every initialization.
            if(item.availableToPurchase && item.receipt != null && item.definition.type == ProductType.Subscription) {
                string intro_json = null;

                SubscriptionInfo info = new SubscriptionManager(item, intro_json).getSubscriptionInfo();

                ISFSObject serverParams = new SFSObject();

                System.DateTime epochStart = new System.DateTime(1970, 1, 1);

                // Expiry is sent as milliseconds since the Unix epoch; one day past the epoch
                // gives 86400000.
                System.TimeSpan timeSinceEpoch = info.getExpireDate() - epochStart;
                serverParams.PutLong("expireDate", (long)timeSinceEpoch.TotalMilliseconds);

                MainMenuServerConnector.Instance.SendCommandWithoutCallback("renewRubiesSubscription", serverParams);
            }
        }

        // Runs after the subscription reports and only on success, because OnInitializeFailed just
        // logs.
        if(InitializedCallback != null)
            InitializedCallback();
    }

    public void BuyCurrency(ShopItemIngameCurrency item, System.Action<ISFSObject> callback) {
        // Only the latest callback is kept, so if a second Buy comes before the first purchase is
        // processed, both results go to the second callback.
        purchaseCallback = callback;

        BuyProductID(item.Name);
    }

    public void BuyPromo(Promo item, System.Action<ISFSObject> callback) {
        purchaseCallback = callback;

        BuyProductID(item.Name);
    }

    public void BuySubscription(System.Action<ISFSObject> callback) {
        purchaseCallback = callback;

        BuyProductID(kProductIDSubscription);
    }

    /// <summary>
    /// Does nothing when the store is not initialized, and only logs when the ID is unknown or not
    /// purchasable; the stored callback is not called in either case.
    /// </summary>
    void BuyProductID(string id) {
        if (isInitialized) {
            Product product = m_storeController.products.WithID(id);

            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                m_storeController.InitiatePurchase(product);
            } else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Failures are only logged, and no callback fires.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// Validates the receipt locally, then routes by product ID: the subscription first, then
    /// currency items, then promos. An ID in none of these is completed with no server call. Every
    /// path returns Complete, so the store treats each transaction as finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        bool receiptValidated = false;

        // Stays empty unless a Google Play receipt supplies a token; the currency and promo server
        // calls receive it either way.
        string purchaseToken = "";

        // Checks signatures against the tangle data of both stores and the app identifier;
        // Validate throws IAPSecurityException for an invalid receipt.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try {
            IPurchaseReceipt[] receipt = validator.Validate(args.purchasedProduct.receipt);

            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in receipt) {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);

                GooglePlayReceipt google = productReceipt as GooglePlayReceipt;

                if (google != null) {
                    purchaseToken = google.purchaseToken;
                }

                // Uses containment, not equality: a receipt ID such as "gold_1.android" matches
                // the definition ID "gold_1".
                if (productReceipt.productID.Contains(args.purchasedProduct.definition.id) == false) {
                    Debug.Log("Receipt product does not match purchased product.");
                    Debug.Log("Receipt: " + productReceipt.productID);
                    Debug.Log("Purchased: " + args.purchasedProduct.definition.id);

                    // Returning pending will make the transaction retried indefinitely (until the receipt gets validated)
                    return PurchaseProcessingResult.Complete;
                }
            }

            receiptValidated = true;
        } catch (IAPSecurityException) {
            Debug.Log("Invalid receipt, not unlocking content");
            receiptValidated = false;
        }

        // An invalid receipt grants nothing but is still completed.
        if (!receiptValidated) {
            return PurchaseProcessingResult.Complete;
        }

        if (string.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, System.StringComparison.Ordinal)) {
            Debug.Log("Purchased rubies subscription");

            MainMenuServerConnector.Instance.PurchaseDiamondsSubscription(purchaseCallback);

            SendRevenueAnalyticsToAppMetrica(args.purchasedProduct);

            AppMetrica.Instance.ReportEvent("PurchaseSubscription");
        } else if(currencyDictionary.ContainsKey(args.purchasedProduct.definition.id)) {
            Debug.Log("Purchased ingame currency");

            MainMenuServerConnector.Instance.PurchaseIngameCurrency(purchaseToken, currencyDictionary[args.purchasedProduct.definition.id], purchaseCallback);

            SendRevenueAnalyticsToAppMetrica(args.purchasedProduct);

            // Gold items are reported as money and any other currency type as rubies, each with
            // the shop item ID attached.
            if(currencyDictionary[args.purchasedProduct.definition.id].CurrencyType == Constants.CurrencyType.Gold) {
                AppMetrica.Instance.ReportEvent("PurchaseMoney", new Dictionary<string, object> { { "Id", currencyDictionary[args.purchasedProduct.definition.id].ShopItemId } });
            } else {
                AppMetrica.Instance.ReportEvent("PurchaseRubies", new Dictionary<string, object> { { "Id", currencyDictionary[args.purchasedProduct.definition.id].ShopItemId } });
            }
        } else if(promoDictionary.ContainsKey(args.purchasedProduct.definition.id)) {
            Debug.Log("Purchased promo");

            MainMenuServerConnector.Instance.PurchasePromo(purchaseToken, promoDictionary[args.purchasedProduct.definition.id].PromoId, purchaseCallback);

            SendRevenueAnalyticsToAppMetrica(args.purchasedProduct);

            AppMetrica.Instance.ReportEvent("PurchasePromo", new Dictionary<string, object> { { "Id", promoDictionary[args.purchasedProduct.definition.id].PromoId } });
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// https://appmetrica.yandex.com/docs/unity-plugin/en/features#revenue
    /// </summary>
    /// <param name="product"></param>
    private void SendRevenueAnalyticsToAppMetrica(Product product) {
        // Price and currency code come from the store's localized metadata, so revenue is reported
        // in the buyer's currency.
        string currencyCode = product.metadata.isoCurrencyCode;
        double unitPrice = System.Decimal.ToDouble(product.metadata.localizedPrice);

        YandexAppMetricaRevenue revenue = new YandexAppMetricaRevenue(unitPrice, currencyCode);

        // Parses the receipt JSON, then parses its Payload string as a second JSON object, and
        // attaches that payload's Json and Signature fields as the revenue receipt.
        if (product.receipt != null) {
                var googleReceipt = JsonUtility.FromJson<Receipt>(product.receipt);
                var payloadAndroid = JsonUtility.FromJson<PayloadAndroid>(googleReceipt.Payload);
                revenue.Receipt = new YandexAppMetricaReceipt {
                    Data = payloadAndroid.Json,
                    Signature = payloadAndroid.Signature
                };
        }
         
        AppMetrica.Instance.ReportRevenue(revenue);
    }
}
