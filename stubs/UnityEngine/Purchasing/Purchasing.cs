// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: the store sells only the
// products that a test's own call to UnityPurchasing.SetStoreProduct lists, and every purchase
// fails unpaid unless a test's own call to UnityPurchasing.SetNextPurchasePaid says it is paid.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Initialize pairs each id added to the builder with the metadata SetStoreProduct put in the
    /// static catalogue, and a product without metadata is unavailable; initialization succeeds if
    /// any product is available. The Store that Initialize hands out fails a purchase of an
    /// unavailable product. An available one is declined unless its id is in the static paid set,
    /// and a purchase removes it from that set, so each SetNextPurchasePaid call covers one
    /// purchase.
    /// </summary>
    public enum ProductType { Consumable }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public enum PurchaseProcessingResult { Complete }

    public class ProductMetadata
    {
        /// <summary>
        /// Only the price string and title are kept, while Unity IAP's ProductMetadata also exposes
        /// the description, currency code and price passed here.
        /// </summary>
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; }
        public string id { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata ?? new ProductMetadata("", "", "", "", 0);
            availableToPurchase = metadata != null;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly Product[] all;
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static readonly Dictionary<string, ProductMetadata> catalogue = new Dictionary<string, ProductMetadata>();
        static readonly HashSet<string> paid = new HashSet<string>();

        /// <summary>Fails with NoProductsAvailable when the store sells none of the products asked for.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(d => new Product(d, catalogue.TryGetValue(d.id, out var m) ? m : null)).ToArray();
            if (products.Any(p => p.availableToPurchase))
                listener.OnInitialized(new Store(listener, new ProductCollection(products)), new Extensions());
            else
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
        }

        /// <summary>For tests: the store sells this product, with its localized data.</summary>
        public static void SetStoreProduct(string id, ProductMetadata metadata) { catalogue[id] = metadata; }

        /// <summary>For tests: the next purchase of this product is paid.</summary>
        public static void SetNextPurchasePaid(string id) { paid.Add(id); }

        class Extensions : IExtensionProvider { }

        class Store : IStoreController
        {
            readonly IStoreListener listener;

            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (!product.availableToPurchase)
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                else if (!paid.Remove(product.definition.id))
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else
                {
                    product.receipt = "{\"Store\":\"fake\",\"Payload\":\"" + product.definition.id + "\"}";
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
        }
    }
}
