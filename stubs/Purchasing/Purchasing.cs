// Stand-in for the Unity IAP billing service (UnityEngine.Purchasing), which is not rebuilt: the
// calls the game makes, answered by a store whose catalogue the host sets (StandInStore). It answers
// unpaid: a purchase asked for fails (PaymentDeclined); only the host's own call completes a
// purchase or reports a receipt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}
	public interface IExtensionProvider { }
	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}
	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; } = "";
		public decimal localizedPrice { get; internal set; }
		public string isoCurrencyCode { get; internal set; } = "";
	}
	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get; internal set; }
		public bool hasReceipt => receipt != null;
		public string receipt { get; internal set; }
	}
	public class ProductCollection
	{
		internal readonly List<Product> list = new List<Product>();
		public Product[] all => list.ToArray();
		public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
	}
	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		public PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Fetches the products from the store: those in its catalogue come back priced and on sale.
		/// With none on sale, initialization fails as the real service's does.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var controller = new StoreController(listener);
			foreach (var d in builder.products)
			{
				var p = new Product { definition = d };
				if (StandInStore.prices.TryGetValue(d.id, out var price))
				{
					p.availableToPurchase = true;
					p.metadata.localizedPrice = price;
					p.metadata.isoCurrencyCode = StandInStore.currencyCode;
					p.metadata.localizedPriceString = StandInStore.currencySymbol + price.ToString("0.00", CultureInfo.InvariantCulture);
				}
				if (StandInStore.receipts.Contains(d.id)) p.receipt = "receipt:" + d.id;
				controller.products.list.Add(p);
			}
			StandInStore.controller = controller;
			if (controller.products.list.Any(p => p.availableToPurchase)) listener.OnInitialized(controller, new Extensions());
			else listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
		}

		class Extensions : IExtensionProvider { }
	}

	internal class StoreController : IStoreController
	{
		internal readonly IStoreListener listener;
		public ProductCollection products { get; } = new ProductCollection();
		internal StoreController(IStoreListener listener) { this.listener = listener; }
		/// <summary>The store asks for payment, and here nobody pays: the purchase fails.</summary>
		public void InitiatePurchase(Product product)
		{
			StandInStore.asked.Add(product.definition.id);
			listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}
	}

	/// <summary>Stand-in only: the store's side, set and driven by the host (tests), never by the game.</summary>
	public static class StandInStore
	{
		public static string currencyCode = "USD";
		public static string currencySymbol = "$";
		/// <summary>The catalogue: product id → price. Products not listed are not on sale.</summary>
		public static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>();
		/// <summary>Products the store account holds a receipt for.</summary>
		public static readonly HashSet<string> receipts = new HashSet<string>();
		/// <summary>Every product a purchase was asked for.</summary>
		public static readonly List<string> asked = new List<string>();
		internal static StoreController controller;

		public static void Clear()
		{
			prices.Clear(); receipts.Clear(); asked.Clear(); controller = null;
			currencyCode = "USD"; currencySymbol = "$";
		}

		/// <summary>
		/// The store completes a purchase of the product: it now holds a receipt, and the listener
		/// given to Initialize processes it.
		/// </summary>
		public static PurchaseProcessingResult CompletePurchase(string id)
		{
			receipts.Add(id);
			var p = controller.products.WithID(id);
			p.receipt = "receipt:" + id;
			return controller.listener.ProcessPurchase(new PurchaseEventArgs(p));
		}
	}
}
