// Stand-ins for Unity's services: sign-in and leaderboards (Social), Analytics (writes to the
// log), Ads (always ready, reports Finished) and the store (answers unpaid; its receipt validator
// has no key and always refuses).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    /// <summary>
    /// A local player signs in unless PLAY_GAMES_OFFLINE is set; each board keeps its best score in
    /// memory, the lowest on a board set lower-is-better, and showing the boards prints them.
    /// </summary>
    public class Local : ISocialPlatform, ILocalUser
    {
        private readonly Dictionary<string, long> _boards = new Dictionary<string, long>();

        /// <summary>The boards whose setting is lower-is-better, as the service's board settings hold it.</summary>
        public static readonly HashSet<string> LowerIsBetter = new HashSet<string>();

        public bool authenticated { get; private set; }

        public ILocalUser localUser
        {
            get { return this; }
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PLAY_GAMES_OFFLINE"));
            Debug.Log(authenticated ? "Signed in as the local player" : "Sign-in failed: offline");
            callback(authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!_boards.TryGetValue(board, out var best) || (LowerIsBetter.Contains(board) ? score < best : score > best))
            {
                _boards[board] = score;
            }
            callback(true);
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboards:" + (_boards.Count == 0 ? " no scores yet" : string.Empty));
            foreach (var board in _boards)
            {
                Debug.Log("  " + board.Key + ": " + board.Value);
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics " + customEventName + ": " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed = 0,
        Skipped = 1,
        Finished = 2
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>Always ready; showing plays nothing and reports Finished.</summary>
    public static class Advertisement
    {
        public static bool IsReady()
        {
            return true;
        }

        public static void Show(string placementId)
        {
            Show(placementId, null);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Ad shown: " + placementId);
            // Unity calls the result callback only after the ad has closed; here it runs before
            // Show returns.
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2
    }

    public enum PurchaseProcessingResult
    {
        Complete = 0,
        Pending = 1
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable = 0,
        NoProductsAvailable = 1,
        AppNotKnown = 2
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        SignatureInvalid = 3,
        UserCancelled = 4,
        PaymentDeclined = 5,
        DuplicateTransaction = 6,
        Unknown = 7
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>A product's store-specific ids by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                _byStore[store] = id;
            }
        }

        internal string For(string store, string fallback)
        {
            return _byStore.TryGetValue(store, out var id) ? id : fallback;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _byStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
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

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> Products = new List<Product>();

        public Product[] all
        {
            get { return Products.ToArray(); }
        }

        public Product WithID(string id)
        {
            return Products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored, whereas in Unity they decide which store the products are set
        /// up for; here every product takes its Google Play id in AddProduct.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>The stand-in is the device's Google Play store.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            Products.Add(new ProductDefinition { id = id, type = type, storeSpecificId = storeIDs.For(GooglePlay.Name, id) });
            return this;
        }
    }

    public interface IStoreExtension
    {
    }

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
        void InitiatePurchase(Product product);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    /// <summary>
    /// The store stand-in: it knows the products the game registers, has no price list of its
    /// own (every price reads as the test store's "$0.01") and never takes payment.
    /// </summary>
    public static class UnityPurchasing
    {
        private static Store _store;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            _store = new Store(listener, builder);
            Debug.Log("Store initialised with " + string.Join(", ", builder.Products.Select(p => p.storeSpecificId)));
            // OnInitialized is called before Initialize returns, whereas Unity IAP reports it
            // later, once the store has answered; the listener also gets the same Store object as
            // both controller and extension provider.
            listener.OnInitialized(_store, _store);
        }

        /// <summary>For tests only: the store reports a purchase as paid, with the given receipt.</summary>
        public static PurchaseProcessingResult ReportPurchaseForTest(string productId, string receipt)
        {
            var product = _store.products.WithID(productId);
            product.receipt = receipt;
            return _store.Listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal readonly IStoreListener Listener;

            public ProductCollection products { get; } = new ProductCollection();

            internal Store(IStoreListener listener, ConfigurationBuilder builder)
            {
                Listener = listener;
                foreach (var definition in builder.Products)
                {
                    products.Products.Add(new Product
                    {
                        definition = definition,
                        metadata = new ProductMetadata { localizedPriceString = "$0.01" },
                        availableToPurchase = true
                    });
                }
            }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("Store: " + product.definition.storeSpecificId + " was not paid");
                // Unity opens the store's purchase dialog; here the listener's OnPurchaseFailed
                // runs at once, inside InitiatePurchase, with PaymentDeclined.
                Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                // Unity asks the store to restore and calls ProcessPurchase for each earlier
                // purchase; here nothing is restored and the callback gets false at once.
                callback(false);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
    }

    /// <summary>Has no key, so it refuses every receipt.</summary>
    public class CrossPlatformValidator
    {
        private readonly byte[] _googlePublicKey;

        /// <summary>
        /// appleRootCert and appBundleId are accepted but never stored or used.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _googlePublicKey = googlePublicKey;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException(_googlePublicKey.Length == 0 ? "No key to check the receipt with." : "Receipt refused.");
        }
    }

    /// <summary>Gives no key.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>Gives no key.</summary>
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
