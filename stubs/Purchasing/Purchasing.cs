// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initialises with the products asked for and
// answers every purchase unpaid, unless a test set the next one paid.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>What the host and tests use to drive the stand-in store.</summary>
    public static class StandInStore
    {
        /// <summary>
        /// Test-only: the next purchase is paid (ProcessPurchase gets the product with a made-up receipt);
        /// it falls back to false after that purchase. False: purchases fail as cancelled by the user.
        /// </summary>
        public static bool NextPurchasePaid;

        /// <summary>Every product id the game asked to buy, in order.</summary>
        public static readonly List<string> PurchasesAsked = new List<string>();

        internal static int transactions;

        static StandInStore()
        {
            Engine.Resetting += () =>
            {
                NextPurchasePaid = false;
                PurchasesAsked.Clear();
                transactions = 0;
            };
        }
    }

    public enum FakeStoreUIMode { StandardUser }

    public class StandardPurchasingModule
    {
        public bool useFakeStoreAlways;
        public FakeStoreUIMode useFakeStoreUIMode;

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class AppleAppStore { public const string Name = "AppleAppStore"; }

    public class GooglePlay { public const string Name = "GooglePlay"; }

    /// <summary>A product's id in each store, keyed by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, string store) { byStore[store] = id; }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>The stand-in store sells under the Google Play ids (or the id itself when none is given).</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId;
            if (storeIDs == null || !storeIDs.byStore.TryGetValue(GooglePlay.Name, out storeId)) storeId = id;
            products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }
    }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { UserCancelled }

    public enum PurchaseProcessingResult { Complete }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public static class UnityPurchasing
    {
        /// <summary>Answers at once: OnInitialized with a controller holding the products asked for, or
        /// OnInitializeFailed(NoProductsAvailable) when none were.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                Debug.Log("Store: no products to initialise");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var controller = new StoreController(listener, new ProductCollection(builder.products));
            Debug.Log("Store: initialised with " + builder.products.Count + " products");
            listener.OnInitialized(controller, new ExtensionProvider());
        }

        private class ExtensionProvider : IExtensionProvider { }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                StandInStore.PurchasesAsked.Add(product.definition.id);
                if (!StandInStore.NextPurchasePaid)
                {
                    Debug.Log("Store: purchase of " + product.definition.id + " not paid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                    return;
                }
                StandInStore.NextPurchasePaid = false;
                StandInStore.transactions++;
                product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"standin-" + StandInStore.transactions +
                    "\",\"Payload\":\"\"}";
                Debug.Log("Store: purchase of " + product.definition.id + " paid");
                PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(product));
                Debug.Log("Store: purchase of " + product.definition.id + " processed: " + result);
            }
        }
    }
}
