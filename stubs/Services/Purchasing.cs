// Stand-in for Unity IAP (UnityEngine.Purchasing). The store answers unpaid: a purchase fails a
// second later. Only a test's own call to UnityPurchasing.ApproveNextPurchaseInTest may approve one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason reason);
        void OnInitialized(IStoreController controller, IExtensionProvider extension);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class IDs : IEnumerable
    {
        public void Add(string id, string store)
        {
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            yield break;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIds = null)
        {
            // The product type and store IDs are ignored, and IDs.Add keeps nothing, while Unity
            // IAP uses them to map each product to its per-store identifier.
            Products.Add(new Product(id));
            return this;
        }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Every product reports this fixed price and currency, while Unity IAP fills metadata from
        /// the store.
        /// </summary>
        public decimal localizedPrice = 0.99m;
        public string isoCurrencyCode = "USD";
    }

    public class Product
    {
        public string id { get; }
        /// <summary>
        /// Always false, while in Unity IAP an owned non-consumable carries a receipt.
        /// </summary>
        public bool hasReceipt => false;
        public ProductMetadata metadata { get; } = new ProductMetadata();

        internal Product(string id)
        {
            this.id = id;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> _Products;

        internal ProductCollection(List<Product> products)
        {
            _Products = products;
        }

        public Product WithID(string id) => _Products.FirstOrDefault(p => p.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public override string ToString() => "PurchaseEventArgs(" + purchasedProduct?.id + ")";
    }

    public static class UnityPurchasing
    {
        private static bool _ApproveNext;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.Products);
            // OnInitialized is called synchronously inside Initialize, and OnInitializeFailed is
            // never called, while Unity IAP initialises asynchronously and can report failure.
            listener.OnInitialized(store, store);
        }

        /// <summary>
        /// For tests only: the next purchase is approved instead of failing.
        /// </summary>
        public static void ApproveNextPurchaseInTest()
        {
            _ApproveNext = true;
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener _Listener;

            public ProductCollection products { get; }

            public Store(IStoreListener listener, List<Product> list)
            {
                _Listener = listener;
                products = new ProductCollection(list);
            }

            public void InitiatePurchase(string productId)
            {
                var runner = new GameObject("UnityPurchasing").AddComponent<StoreAnswer>();
                runner.StartCoroutine(runner.Answer(_Listener, products.WithID(productId)));
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("UnityPurchasing: nothing to restore");
                // Restore succeeds at once without calling ProcessPurchase, while on Apple
                // platforms Unity IAP re-delivers earlier purchases through ProcessPurchase.
                callback(true);
            }
        }

        private class StoreAnswer : MonoBehaviour
        {
            public IEnumerator Answer(IStoreListener listener, Product product)
            {
                yield return new WaitForSeconds(1f);
                bool approved = _ApproveNext;
                _ApproveNext = false;
                if (approved)
                {
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                Destroy(gameObject);
            }
        }
    }
}
