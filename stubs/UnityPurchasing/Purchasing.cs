// Stand-in for Unity IAP (namespace UnityEngine.Purchasing): a billing stand-in that answers unpaid. The store
// initializes with the products the client configures, and every purchase the client starts ends in
// OnPurchaseFailed. Only a test's own call to StandInStore.CompletePurchase delivers a purchase, with a Google Play
// receipt that the store signs.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }

	public enum PurchaseProcessingResult { Complete, Pending }

	public class ProductDefinition {
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type) {
			this.id = id;
			storeSpecificId = id;
			this.type = type;
		}
	}

	public class ProductMetadata {
		/// <summary>Empty: the stand-in store has no price list.</summary>
		public string localizedPriceString { get; private set; }

		public ProductMetadata() {
			localizedPriceString = string.Empty;
		}
	}

	public class Product {
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		/// <summary>Null until a purchase of this product is delivered.</summary>
		public string receipt { get; internal set; }

		internal Product(ProductDefinition definition) {
			this.definition = definition;
			metadata = new ProductMetadata();
			availableToPurchase = true;
		}
	}

	public class ProductCollection {
		private readonly List<Product> _products;

		internal ProductCollection(List<Product> products) {
			_products = products;
		}

		public Product WithID(string id) {
			return _products.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct) {
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider {
		T GetExtension<T>();
	}

	public interface IAppleExtensions {
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class StandardPurchasingModule {
		private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() {
			return _instance;
		}
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) {
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing {
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			if (builder.Products.Count == 0) {
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			StandInStore store = new StandInStore(listener, builder.Products);
			StandInStore.Current = store;
			listener.OnInitialized(store, store);
		}
	}

	/// <summary>The store of this build: it lists the configured products and takes no payment.</summary>
	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions {
		/// <summary>The store made by the last UnityPurchasing.Initialize.</summary>
		public static StandInStore Current { get; internal set; }
		private readonly IStoreListener _listener;
		/// <summary>Delivered purchases the client has not confirmed yet.</summary>
		public readonly List<Product> PendingPurchases = new List<Product>();

		public ProductCollection products { get; private set; }

		internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions) {
			_listener = listener;
			products = new ProductCollection(definitions.ConvertAll(d => new Product(d)));
		}

		/// <summary>Billing answers unpaid: the purchase fails.</summary>
		public void InitiatePurchase(Product product) {
			Debug.Log("Billing stand-in: purchase of " + product.definition.id + " not paid");
			_listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
		}

		public void ConfirmPendingPurchase(Product product) {
			PendingPurchases.Remove(product);
		}

		public T GetExtension<T>() {
			return this is T extension ? extension : default(T);
		}

		/// <summary>Nothing was bought through this store, so the restore finishes with nothing to deliver.</summary>
		public void RestoreTransactions(Action<bool> callback) {
			callback(true);
		}

		/// <summary>The store's signing key (PKCS#8, ECDSA P-256); the entry-point stand-in holds its public half.</summary>
		private const string SigningKey = "MIGHAgEAMBMGByqGSM49AgEGCCqGSM49AwEHBG0wawIBAQQggrPYYs88T1D9Zq0edyMXHStRDZnqnj0UvrOrv6XbTEqhRANCAASkSCYL7kmz23+798R5gw1CC56pp9WNZu13SRACJ5mEV1wvB6qX1s44XQSLB58zRdAvVtTv9PeUBUt4WMjRebfe";

		/// <summary>
		/// For tests only: delivers a paid purchase of the product to the client, as Google Play does after payment. The
		/// receipt is Unity IAP's (Store, TransactionID, Payload); the payload holds the purchase data (a new order id,
		/// the product id, the time) and its signature (base64 ECDSA/SHA-256 under the store's key). A Pending answer
		/// keeps it in PendingPurchases until the client confirms it.
		/// </summary>
		public PurchaseProcessingResult CompletePurchase(string productId) {
			Product product = products.WithID(productId);
			if (product == null) throw new ArgumentException("Unknown product " + productId);
			string order = "GPA." + Guid.NewGuid().ToString("N");
			string json = JsonSerializer.Serialize(new { orderId = order, productId, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), purchaseState = 0 });
			using (ECDsa key = ECDsa.Create()) {
				key.ImportPkcs8PrivateKey(Convert.FromBase64String(SigningKey), out _);
				string signature = Convert.ToBase64String(key.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA256));
				product.receipt = JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = order, Payload = JsonSerializer.Serialize(new { json, signature }) });
			}
			PurchaseProcessingResult result = _listener.ProcessPurchase(new PurchaseEventArgs(product));
			if (result == PurchaseProcessingResult.Pending) PendingPurchases.Add(product);
			return result;
		}
	}
}
