// Stand-in for Unity IAP (UnityEngine.Purchasing): products, their made-up metadata, and subscription info.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, Subscription }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    /// <summary>Made up from the product id: a US dollar price from 0.99 to 9.99 that stays the same for the same id.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }

        internal ProductMetadata(string productId)
        {
            int hash = 0;
            foreach (char c in productId) hash = (hash * 31 + c) % 1000;
            localizedPrice = 0.99m + hash % 10;
            isoCurrencyCode = "USD";
            localizedPriceString = "$" + localizedPrice.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get { return true; } }
        /// <summary>Null until a paid purchase gives it a receipt.</summary>
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(definition.id);
        }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        public Product[] all { get; }

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            all = definitions.Select(d => new Product(d)).ToArray();
            foreach (Product p in all) byId[p.definition.id] = p;
        }

        /// <summary>The product with that id, or null.</summary>
        public Product WithID(string id)
        {
            Product product;
            return id != null && byId.TryGetValue(id, out product) ? product : null;
        }
    }

    public class SubscriptionManager
    {
        private readonly Product product;

        public SubscriptionManager(Product product, string intro_json) { this.product = product; }

        /// <summary>The stand-in store's receipts hold no subscription data, so this throws, as the real one
        /// does for a store it does not support.</summary>
        public SubscriptionInfo getSubscriptionInfo()
        {
            throw new NotSupportedException("Store not supported: the stand-in store's receipt for " +
                product.definition.id + " holds no subscription data");
        }
    }

    public class SubscriptionInfo
    {
        private readonly DateTime expireDate;

        internal SubscriptionInfo(DateTime expireDate) { this.expireDate = expireDate; }

        public DateTime getExpireDate() { return expireDate; }
    }
}
