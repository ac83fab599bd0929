// Stand-in for the Unity engine's in-app purchasing (UnityEngine.Purchasing): not the engine and not a store.
// A billing stand-in: no purchase is ever granted. Every purchase ends in IStoreListener.OnPurchaseFailed with
// PurchaseFailureReason.PaymentDeclined (unpaid). Only a test's own call of UnityPurchasing.GrantNextPurchaseForTest
// lets the next single purchase through; no start-up code, setting, environment variable or config does so.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {
  public enum ProductType { Consumable, NonConsumable, Subscription }
  public enum PurchaseProcessingResult { Complete, Pending }
  public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
  public enum PurchaseFailureReason {
    PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined,
    DuplicateTransaction, Unknown
  }

  public class ProductDefinition {
    public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    public string id { get; }
    public ProductType type { get; }
  }

  /// <summary>What a store tells of a product. The stand-in store knows no prices: 0 with no currency.</summary>
  public class ProductMetadata {
    public decimal localizedPrice { get; } = 0m;
    public string isoCurrencyCode { get; } = "";
  }

  public class Product {
    internal Product(ProductDefinition definition) { this.definition = definition; }
    public ProductDefinition definition { get; }
    public ProductMetadata metadata { get; } = new ProductMetadata();
    public string receipt { get; internal set; }
    public string transactionID { get; internal set; }
  }

  public class ProductCollection {
    readonly List<Product> _products;
    internal ProductCollection(IEnumerable<Product> products) { _products = products.ToList(); }
    public Product[] all { get { return _products.ToArray(); } }
    public Product WithID(string id) { return _products.FirstOrDefault(p => p.definition.id == id); }
  }

  public class PurchaseEventArgs {
    internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    public Product purchasedProduct { get; }
  }

  public interface IExtensionProvider { }

  public interface IStoreController {
    ProductCollection products { get; }
    void InitiatePurchase(Product product);
    void InitiatePurchase(string productId);
    void ConfirmPendingPurchase(Product product);
  }

  public interface IStoreListener {
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    void OnInitializeFailed(InitializationFailureReason error);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    void OnPurchaseFailed(Product i, PurchaseFailureReason p);
  }

  public interface IPurchasingModule { }

  public class StandardPurchasingModule : IPurchasingModule {
    public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
  }

  public class ConfigurationBuilder {
    internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
    public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
    public ConfigurationBuilder AddProduct(string id, ProductType type) { Products.Add(new ProductDefinition(id, type)); return this; }
  }

  public static class UnityPurchasing {
    internal static bool GrantNext;

    /// <summary>Connects the listener to the stand-in store: OnInitialized is called at once with the built products.</summary>
    public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
      var controller = new StandInStoreController(listener, builder.Products.Select(d => new Product(d)));
      listener.OnInitialized(controller, controller);
    }

    /// <summary>For tests only: the next single purchase is granted (ProcessPurchase with a test receipt) instead of
    /// declined. Nothing but a test calls this.</summary>
    public static void GrantNextPurchaseForTest() { GrantNext = true; }
  }

  /// <summary>The stand-in store: a purchase is declined (unpaid) unless a test granted the next one.</summary>
  sealed class StandInStoreController : IStoreController, IExtensionProvider {
    readonly IStoreListener _listener;

    internal StandInStoreController(IStoreListener listener, IEnumerable<Product> products) {
      _listener = listener;
      this.products = new ProductCollection(products);
    }

    public ProductCollection products { get; }

    public void InitiatePurchase(string productId) {
      var product = products.WithID(productId);
      if (product == null) { _listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable); return; }
      InitiatePurchase(product);
    }

    public void InitiatePurchase(Product product) {
      if (!UnityPurchasing.GrantNext) {
        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        return;
      }
      UnityPurchasing.GrantNext = false;
      product.transactionID = Guid.NewGuid().ToString("N");
      product.receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"test\"}";
      _listener.ProcessPurchase(new PurchaseEventArgs(product));
    }

    public void ConfirmPendingPurchase(Product product) { }
  }
}
