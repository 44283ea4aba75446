// Stand-in for Unity IAP: a store that sells nothing; only a test's own TestCompletePurchase completes a purchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, UserCancelled, Unknown }
	public enum PayoutType { Other, Currency, Item, Resource }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class StandardPurchasingModule : IPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }
	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class MacAppStore { public const string Name = "MacAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class WinRT { public const string Name = "WinRT"; }

	public class IDs
	{
		internal readonly Dictionary<string, string> mIds = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (string s in stores) mIds[s] = id; }
	}

	public class PayoutDefinition
	{
		public PayoutDefinition(string subtype, double quantity) { }
		public PayoutType type => PayoutType.Other;
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
		public ProductType type { get; internal set; }
		public bool enabled => true;
		public PayoutDefinition payout { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public bool availableToPurchase => true;
	}

	public class ProductCollection
	{
		internal readonly List<Product> mAll = new List<Product>();
		public Product[] all => mAll.ToArray();
		public Product WithID(string id) => mAll.Find(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product pProduct) { purchasedProduct = pProduct; }
		public Product purchasedProduct { get; }
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection mProducts = new ProductCollection();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null, null);
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs, PayoutDefinition payout)
		{
			// The IDs argument is ignored, so storeSpecificId is always the plain id; Unity IAP
			// takes the ID given for the current store.
			mProducts.mAll.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id, type = type, payout = payout ?? new PayoutDefinition("", 0) } });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static IStoreListener sListener;
		static Store sStore;

		// The billing stand-in: no purchase goes through, no restore finds anything.
		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public ProductCollection products { get; internal set; }
			/// <summary>
			/// Every purchase fails at once with PurchasingUnavailable; Unity IAP opens the store's
			/// purchase flow and reports the outcome later.
			/// </summary>
			public void InitiatePurchase(Product product) => sListener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
			public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
			/// <summary>
			/// Always reports false, and ProcessPurchase is never called for restored items.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) => callback(false);
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			sListener = listener;
			sStore = new Store { products = builder.mProducts };
			// Initialization always succeeds and reports within this call; Unity IAP reports
			// through the listener only once the store answers, and may call OnInitializeFailed.
			listener.OnInitialized(sStore, sStore);
		}

		/// <summary>For tests only (the game never calls it): completes the purchase of pProductId for pListener as the store would.</summary>
		public static PurchaseProcessingResult TestCompletePurchase(IStoreListener pListener, string pProductId) =>
			pListener.ProcessPurchase(new PurchaseEventArgs(sStore.products.WithID(pProductId)));
	}
}
