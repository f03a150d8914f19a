// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: initialises on a later frame
// with the configured products, none owned, and answers every purchase unpaid (OnPurchaseFailed).
// Product and PurchaseEventArgs can be made by tests, so that tests alone grant a purchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public class ProductDefinition
    {
        public readonly string id, storeSpecificId;
        public readonly ProductType type;
        public ProductDefinition(string id, ProductType type) { this.id = storeSpecificId = id; this.type = type; }
    }

    public class Product
    {
        public readonly ProductDefinition definition;
        public readonly bool hasReceipt;
        /// <summary>
        /// Always true in this stub; in Unity IAP it reflects the store's answer for that product.
        /// </summary>
        public bool availableToPurchase => true;
        public Product(string id, ProductType type, bool hasReceipt = false) { definition = new ProductDefinition(id, type); this.hasReceipt = hasReceipt; }
    }

    public class ProductCollection
    {
        public readonly Product[] all;
        public ProductCollection(Product[] all) { this.all = all; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public readonly Product purchasedProduct;
        public PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        /// <summary>
        /// Ignores the module, which in Unity IAP chooses the store that gets configured.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new Product(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products.ToArray());
            Engine.Later(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener _listener;
            public ProductCollection products { get; }
            public Store(IStoreListener listener, Product[] all) { _listener = listener; products = new ProductCollection(all); }
            /// <summary>
            /// Gives null for every extension type here; Unity IAP returns the store's
            /// implementation where the platform offers that extension.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => default;

            public void InitiatePurchase(Product product)
            {
                Debug.Log("[store] " + product.definition.id + ": unpaid");
                Engine.Later(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }
    }
}

// Imported by the scripts, nothing used: one empty type each so the imports resolve.
namespace UnityEngine.Purchasing.Security { public static class Placeholder { } }
namespace UnityEngine.Purchasing.MiniJSON { public static class Placeholder { } }
