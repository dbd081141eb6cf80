// Stand-in for Unity IAP (UnityEngine.Purchasing), billing included, with only what IAPManager
// uses. It answers unpaid: every purchase fails, unless a test's own call sets Pays.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class Product
    {
        public readonly string id;
        internal Product(string id) { this.id = id; }
    }

    public class PurchaseEventArgs
    {
        public readonly Product purchasedProduct;
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Whether the store takes the payment. Only a test sets it.
        /// </summary>
        public static bool Pays;

        /// <summary>
        /// Initialize calls OnInitialized at once, inside this call. Unity's Initialize returns
        /// first and reports to the listener later.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener, builder.products);
            listener.OnInitialized(controller, controller);
        }

        class StoreController : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            readonly List<Product> products;
            public StoreController(IStoreListener listener, List<Product> products) { this.listener = listener; this.products = products; }

            /// <summary>
            /// The result of ProcessPurchase is ignored here, so Pending acts like Complete. In
            /// Unity a Pending purchase stays open until it is confirmed.
            /// </summary>
            public void InitiatePurchase(string productId)
            {
                var product = products.Find(p => p.id == productId);
                if (product == null) listener.OnPurchaseFailed(new Product(productId), PurchaseFailureReason.ProductUnavailable);
                else if (!Pays) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
