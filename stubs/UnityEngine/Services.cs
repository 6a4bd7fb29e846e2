// Stand-ins for the services the game's host program hands in:
// - the billing service (UnityEngine.Purchasing): it initialises with the products the code adds and
//   answers every purchase unpaid (OnPurchaseFailed);
// - the Android sign-in plug-in (AndroidJavaClass/AndroidJavaObject): its sign-in call answers with an
//   error through the receiver's OnSignInError, as the plug-in does on failure;
// - bare namespaces that the code names and calls nothing in: UnityEngine.SocialPlatforms.Impl, DG.Tweening.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}

	public enum PurchaseProcessingResult
	{
		Complete, Pending
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable, NoProductsAvailable, AppNotKnown
	}

	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class MacAppStore { public const string Name = "MacAppStore"; }
	public static class FacebookStore { public const string Name = "FacebookStore"; }

	public class IDs : IEnumerable
	{
		private readonly Dictionary<string, string> mIds = new Dictionary<string, string>();

		public void Add(string _id, string _store)
		{
			mIds[_store] = _id;
		}

		public IEnumerator GetEnumerator()
		{
			return mIds.GetEnumerator();
		}
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<string> mProductIds = new List<string>();

		public static ConfigurationBuilder Instance(IPurchasingModule _module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string _id, ProductType _type, IDs _storeIds)
		{
			mProductIds.Add(_id);
			return this;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString;
		public string isoCurrencyCode;
	}

	public class Product
	{
		public string id;
		public bool availableToPurchase = true;
		public ProductMetadata metadata;
		public string transactionID;
		public string receipt;
	}

	public class ProductCollection
	{
		internal readonly Dictionary<string, Product> mProducts = new Dictionary<string, Product>();

		public Product WithID(string _id)
		{
			Product product;
			return mProducts.TryGetValue(_id, out product) ? product : null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController _controller, IExtensionProvider _extensions);
		void OnInitializeFailed(InitializationFailureReason _error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e);
		void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product _product, string _payload);
		void ConfirmPendingPurchase(Product _product);
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> _callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public static class UnityPurchasing
	{
		// Answers on the next frame, as the store does, with the products that were added.
		public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
		{
			StandInStore store = new StandInStore(_listener);
			foreach (string id in _builder.mProductIds)
			{
				ProductMetadata meta = new ProductMetadata { localizedPriceString = (0.99m + id.Length).ToString(System.Globalization.CultureInfo.InvariantCulture), isoCurrencyCode = "USD" };
				store.mProducts.mProducts[id] = new Product { id = id, metadata = meta };
			}
			EngineLoop.Post(() => _listener.OnInitialized(store, store));
		}

		private class StandInStore : IStoreController, IExtensionProvider
		{
			internal readonly ProductCollection mProducts = new ProductCollection();
			private readonly IStoreListener mListener;

			internal StandInStore(IStoreListener _listener)
			{
				mListener = _listener;
			}

			public ProductCollection products
			{
				get { return mProducts; }
			}

			public void InitiatePurchase(Product _product, string _payload)
			{
				EngineLoop.Post(() => mListener.OnPurchaseFailed(_product, PurchaseFailureReason.PaymentDeclined));
			}

			public void ConfirmPendingPurchase(Product _product)
			{
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return default(T);
			}
		}
	}
}

namespace UnityEngine
{
	// The Android plug-ins: the sign-in plug-in's SignIn answers, on the next frame, with an error through
	// the receiver's OnSignInError(string), as the plug-in does when signing in fails.
	public class AndroidJavaObject
	{
		protected readonly string mClassName;

		public AndroidJavaObject(string _className, params object[] _args)
		{
			mClassName = _className;
		}

		public void CallStatic(string _method, params object[] _args)
		{
			if (_method == "SignIn")
				EngineLoop.Post(() => SendToReceivers("OnSignInError", "Sign-in is not available on this device"));
		}

		public T GetStatic<T>(string _field) where T : class
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(_field) : null;
		}

		private static void SendToReceivers(string _method, string _message)
		{
			foreach (MonoBehaviour b in EngineLoop.sBehaviours.ToArray())
			{
				MethodInfo m = b.GetType().GetMethod(_method, new Type[] { typeof(string) });
				if (m != null && !b.mIsDestroyed)
					m.Invoke(b, new object[] { _message });
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string _className) : base(_className)
		{
		}
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	// Named by a using line only.
	internal static class SocialPlatformsNamespace
	{
	}
}

namespace DG.Tweening
{
	// DOTween: named by using lines only; nothing in it is called.
	internal static class DOTweenNamespace
	{
	}
}
