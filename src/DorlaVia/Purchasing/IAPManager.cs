/*
 * Central in-app purchasing controller built on Unity IAP. It initializes the store from the
 * default product catalog and acts as the store's IStoreListener. It fans every store callback out
 * to the APurchaseListener components whose IsListeningToId matches the product. Other code
 * observes it through strange signals: OnStateChange fires after initialization and after each
 * purchase start, success or failure, while the other signals carry per-product results. At most
 * one purchase runs at a time, tracked by CurrentPurchaseID, and purchases are refused while a
 * restore runs. Purchases left Pending by listeners are confirmed later through
 * ReportValidationResult.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using DorlaVia.Utils;
using strange.extensions.signal.impl;

namespace DorlaVia.Purchasing
{
    public class IAPManager : Singleton<IAPManager>, IStoreListener
    {
        /// <summary>
        /// Checked in list order for every store event; a product can be handled by several
        /// listeners at once.
        /// </summary>
        public List<APurchaseListener> PurchaseListeners;
        /// <summary>
        /// When false, InitializePurchasing must be called explicitly. Until Initialized is true,
        /// every purchase, restore and lookup call returns early.
        /// </summary>
        public bool InitializeOnAwake = true;
        
        /// <summary>
        /// Carries no data. Observers re-read Initialized, CurrentPurchaseID and
        /// RestoringTransactions when it fires.
        /// </summary>
        private Signal _onStateChange = new Signal();
        private Signal<string> _onInitiatingPurchase = new Signal<string>();
        /// <summary>
        /// Carries the product, whether it succeeded, and the failure reason. On success the reason
        /// is always PurchaseFailureReason.Unknown.
        /// </summary>
        private Signal<Product, bool, PurchaseFailureReason> _onPurchaseResult  = new Signal<Product, bool, PurchaseFailureReason>();
        /// <summary>
        /// Carries the product, whether validation passed, and the store's error text. It is
        /// dispatched only by ReportValidationResult.
        /// </summary>
        private Signal<Product, bool, string> _onValidationResult = new Signal<Product, bool, string>();

        private List<PurchaseButton> _activeButtons;
        private IStoreController _controller;
        private IExtensionProvider _extensions;
        private ProductCatalog _catalog;

        /// <summary>
        /// Only becomes true in the OnInitialized store callback, not when InitializePurchasing
        /// returns.
        /// </summary>
        public bool Initialized { get; private set; } = false;

        /// <summary>
        /// ID of the purchase started through InitiatePurchase. While it is non-null, new purchases
        /// and restores are refused. It is cleared only when a success or failure arrives for that
        /// same ID.
        /// </summary>
        public string CurrentPurchaseID { get; private set; } = null;

        /// <summary>
        /// True only between an Apple RestoreTransactions request and its completion callback.
        /// </summary>
        public bool RestoringTransactions { get; private set; }

        public Signal OnStateChange
        {
            get { return _onStateChange; }
        }

        public Signal<string> OnInitiatingPurchase
        {
            get { return _onInitiatingPurchase; }
        }

        public Signal<Product, bool, PurchaseFailureReason> OnPurchaseResult
        {
            get { return _onPurchaseResult; }
        }

        public Signal<Product, bool, string> OnValidationResult
        {
            get { return _onValidationResult; }
        }

        protected override void Awake()
        {
            base.Awake();

            if (InitializeOnAwake)
                InitializePurchasing();
            else
                Debug.LogWarning("[IAPManager] Initialization in Awake method is turned off. Don't forget to initialize it when ready to process purchases (restoration of transacions might occur immediately after initialization on GooglePlay or other platforms)");
        }

        public void InitializePurchasing()
        {
            if (Initialized)
            {
                Debug.LogWarning("[IAPManager] InitializePurchasing() - already initialized!");
                return;
            }

            // The catalog is kept for HasProductInCatalog and also supplies the product
            // definitions registered on the builder. UnityPurchasing.Initialize then answers
            // asynchronously through OnInitialized or OnInitializeFailed.
            _catalog = ProductCatalog.LoadDefaultCatalog();
            StandardPurchasingModule unityStandardPurchasingModule = StandardPurchasingModule.Instance();
            unityStandardPurchasingModule.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
            
            var builder = ConfigurationBuilder.Instance(unityStandardPurchasingModule);
            IAPConfigurationHelper.PopulateConfigurationBuilder(ref builder, _catalog);
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            _extensions = extensions;
            Initialized = true;
            _onStateChange.Dispatch();
        }

        /// <summary>
        /// Known reasons are only logged, and Initialized stays false, so purchase calls keep
        /// refusing. Any reason not listed throws ArgumentOutOfRangeException.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            switch (error)
            {
                case InitializationFailureReason.PurchasingUnavailable:
                    Debug.LogError("[IAPManager] Initialization failed: PurchasingUnavailable - Probably disabled on device");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    Debug.LogError("[IAPManager] Initialization failed: NoProductsAvailable");
                    break;
                case InitializationFailureReason.AppNotKnown:
                    Debug.LogError("[IAPManager] Initialization failed: AppNotKnown");
                    break;
                default:
                    throw new ArgumentOutOfRangeException("error", error, null);
            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            return ProcessPurchase(e.purchasedProduct);
        }

        /// <summary>
        /// Every matching listener is called, even after one has returned Complete. The result is
        /// Complete if at least one listener returned Complete; otherwise it is Pending, leaving
        /// the transaction for a later ConfirmPendingPurchase in ReportValidationResult. For
        /// example, listeners returning Pending and Complete give Complete. A product with no
        /// matching listener gives Pending and logs an error.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(Product product)
        {
            bool successfulProcessing = false;
            bool anyListener = false;
            for (int i = 0; i < PurchaseListeners.Count; i++)
            {
                var listener = PurchaseListeners[i];
                if (listener.IsListeningToId(product.definition.id))
                {
                    var result = listener.ProcessPurchase(product);
                    if (result == PurchaseProcessingResult.Complete)
                        successfulProcessing = true;
                    anyListener = true;
                }
            }

            // Only the in-flight purchase releases the lock. Restored or redelivered purchases of
            // other products leave CurrentPurchaseID untouched.
            if (product.definition.id == CurrentPurchaseID)
            {
                CurrentPurchaseID = null;
            }
            // The success signal fires regardless of the listeners' results. Here, success means
            // the store delivered the product, not that a reward was granted.
            _onPurchaseResult.Dispatch(product, true, PurchaseFailureReason.Unknown);
            _onStateChange.Dispatch();

            if (anyListener == false)
            {
                Debug.LogErrorFormat("[IAPManager] Purchase not correctly processed for product \"{0}\". Add a PurchaseReward entry in a listener to IAPManager", product.definition.id);
            }

            return successfulProcessing ? PurchaseProcessingResult.Complete : PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.LogErrorFormat(
"[IAPManager] OnPurchaseFailed for '{0}' Reason:{1}\nAvailableToPurchase: {2}, HasReceipt: {3}\nTransactionID: {4}",
                product.definition.id, reason.ToString(), product.availableToPurchase, product.hasReceipt, product.transactionID);

            // A duplicate transaction is treated as a delivered purchase and goes through
            // ProcessPurchase. Listeners therefore get ProcessPurchase instead of
            // OnPurchaseFailed, and the success signal is dispatched.
            if (reason == PurchaseFailureReason.DuplicateTransaction)
            {
                Debug.LogWarningFormat("[IAPManager] Duplicate transaction error - calling ProcessPurchase to try to consume it");
                ProcessPurchase(product);
                return;
            }

            bool anyListener = false;
            for (int i = 0; i < PurchaseListeners.Count; i++)
            {
                var listener = PurchaseListeners[i];
                if (listener.IsListeningToId(product.definition.id))
                {
                    listener.OnPurchaseFailed(product, reason);
                    anyListener = true;
                }
            }

            if (product.definition.id == CurrentPurchaseID)
            {
                CurrentPurchaseID = null;
            }
            _onPurchaseResult.Dispatch(product, false, reason);
            _onStateChange.Dispatch();

            if (anyListener == false)
            {
                Debug.LogErrorFormat("[IAPManager] Failed Purchase not correctly processed for product \"{0}\". Add a PurchaseReward entry in a listener to IAPManager", product.definition.id);
            }
        }

        /// <summary>
        /// Callers report the outcome of their own receipt check here, and a passed check finishes
        /// the pending transaction through ConfirmPendingPurchase. A failed check is confirmed only
        /// for the two error texts below; any other error leaves the purchase pending.
        /// </summary>
        public void ReportValidationResult(Product product, bool validated, string errorMessage)
        {
            if (validated)
            {
                _controller.ConfirmPendingPurchase(product);
            }
            else
            {
                Debug.LogWarningFormat("[IAPManager] Product '{0}' has NOT been VALIDATED - Reason: {1}", product.definition.id, errorMessage);
                if (errorMessage == "ReceiptAlreadyUsed")
                {
                    //In this case we are probably testing and purchasing while not logged in, so make it failed-safe by assuming it was necessary to consume it
                    Debug.LogWarningFormat("[IAPManager] Product '{0}' - confirming pending purchase after '{1}' error", product.definition.id, errorMessage);
                    _controller.ConfirmPendingPurchase(product);
                }
                else if (errorMessage == "InvalidReceipt")
                {
                    //This condition might be triggered when the Google Account has zero balance (can happen on test accounts)
                    //Experimentally we confirm the purchase despite the error.
                    Debug.LogWarningFormat("[IAPManager] Product '{0}' - confirming pending purchase after '{1}' error", product.definition.id, errorMessage);
                    _controller.ConfirmPendingPurchase(product);
                }
                else
                {
                    Debug.LogWarningFormat("[IAPManager] Product '{0}' - NOT confirming pending purchase after '{1}' error", product.definition.id, errorMessage);
                }
            }
            // Dispatched for every outcome, whether or not the purchase was confirmed.
            _onValidationResult.Dispatch(product, validated, errorMessage);
        }

        /// <summary>
        /// Searches the loaded catalog's IDs linearly rather than the store's product list. Returns
        /// false before initialization or without a catalog.
        /// </summary>
        public bool HasProductInCatalog(string productID)
        {
            if (Initialized == false)
            {
                Debug.LogWarning("[IAPManager] HasProductInCatalog - Purchasing is not initialized!");
                return false;
            }

            if (_catalog == null)
            {
                Debug.LogWarning("[IAPManager] HasProductInCatalog - Catalog not initialized");
                return false;
            }

            foreach (ProductCatalogItem item in _catalog.allProducts)
            {
                if (item.id == productID)
                {
                    return true;
                }
            }

            return false;
        }

        public Product GetProduct(string productID)
        {
            if (Initialized == false)
            {
                Debug.LogWarning("[IAPManager] HasProductInCatalog - Purchasing is not initialized!");
                return null;
            }
            // Returns null for a null or empty ID, or when the controller has no product
            // collection. Otherwise products.WithID does the lookup.
            return _controller?.products != null && !string.IsNullOrEmpty(productID) ? _controller.products.WithID(productID) : null;
        }

        /// <summary>
        /// Returns false without contacting the store when not initialized, while another purchase
        /// or a restore is running, or when the controller is missing. A true result only means the
        /// request was sent; the outcome arrives later through ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public bool InitiatePurchase(string productID)
        {
            if (Initialized == false)
            {
                Debug.LogWarning("[IAPManager] RestoreTransactions - Purchasing is not initialized!");
                return false;
            }

            if (CurrentPurchaseID != null)
            {
                Debug.LogWarningFormat("[IAPManager] InitiatePurchase for '{0}' - Another purchase is in progress! '{1}'", productID, CurrentPurchaseID);
                return false;
            }

            if (RestoringTransactions)
            {
                Debug.LogWarningFormat("[IAPManager] InitiatePurchase for '{0}' - Restoring transactions - can't purchase item!", productID);
                return false;
            }

            if (_controller == null)
            {
                Debug.LogError("[IAPManager] Purchase failed because Purchasing was not initialized correctly");
                return false;
            }

            // The lock is set before the store request, so a result arriving for this ID finds it
            // and clears it. Listeners' OnPurchaseInitiated runs only after the request has been
            // issued.
            CurrentPurchaseID = productID;
            _onInitiatingPurchase.Dispatch(productID);
            _controller.InitiatePurchase(productID);

            for (int i = 0; i < PurchaseListeners.Count; i++)
            {
                var listener = PurchaseListeners[i];
                if (listener.IsListeningToId(productID))
                {
                    listener.OnPurchaseInitiated(productID);
                }
            }

            _onStateChange.Dispatch();
            return true;
        }

        public void RestoreTransactions()
        {
            if (Initialized == false)
            {
                Debug.LogWarning("[IAPManager] RestoreTransactions - Purchasing is not initialized!");
                return;
            }

            if (CurrentPurchaseID != null)
            {
                Debug.LogWarningFormat("[IAPManager] RestoreTransactions - Item purchase is in progress: '{0}' - can't restore transactions", CurrentPurchaseID);
                return;
            }

            if (RestoringTransactions)
            {
                Debug.LogWarning("[IAPManager] Already Restoring Transactions");
                return;
            }

            // Restoring is done only on Apple platforms. Elsewhere the call returns without
            // effect, and RestoringTransactions stays false.
            if (Application.platform == RuntimePlatform.IPhonePlayer
                    || Application.platform == RuntimePlatform.OSXPlayer
                    || Application.platform == RuntimePlatform.tvOS)
            {
                RestoringTransactions = true;
                _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(OnTransactionsRestored);
            }
        }

        /// <summary>
        /// Clears the flag whether or not the restore succeeded. Restored purchases themselves are
        /// delivered by the store through ProcessPurchase.
        /// </summary>
        private void OnTransactionsRestored(bool success)
        {
            RestoringTransactions = false;
        }

        /// <summary>
        /// Digs the purchase time out of a nested receipt. The receipt JSON holds a Payload string,
        /// which is itself JSON holding a json string, which in turn holds purchaseTime. A null
        /// product, a product without a receipt, or any missing level yields false and -1. A found
        /// value is returned converted to long.
        /// </summary>
        public static bool ExtractPurchaseTime(Product product, out long purchaseTime)
        {
            if (product != null && product.hasReceipt)
            {
                PlayFab.Json.JsonObject deserialized = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject>(product.receipt);
                if (deserialized.TryGetValue("Payload", out object jsonPayload) && jsonPayload is string)
                {
                    //item present - try to get purchase time
                    PlayFab.Json.JsonObject deserPayload = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject>((string)jsonPayload);
                    if (deserPayload.TryGetValue("json", out object jsonString))
                    {
                        PlayFab.Json.JsonObject deserJson = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject>((string)jsonString);
                        if (deserJson.ContainsKey("purchaseTime"))
                        {
                            purchaseTime = System.Convert.ToInt64(deserJson["purchaseTime"]);
                            return true;
                        }
                    }
                    purchaseTime = -1;
                    return false;
                }
            }
            purchaseTime = -1;
            return false;
        }
    }
}
