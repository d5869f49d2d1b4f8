/*
 * Wraps Unity IAP for a fixed list of consumable products. A lazily created single instance
 * registers the products, initializes the store and starts purchases, and it also receives the
 * store's callbacks as its IStoreListener. ProcessPurchase parses the platform receipt, records it
 * for recovery, posts it to the game server and leaves the purchase Pending in a list. When the
 * server later reports success with a receipt string, SuccessFromServer finds the matching pending
 * product, sends analytics and confirms it to the store. The store controller and extension
 * provider are static and are set only when initialization succeeds; GetLocalPrice, BuyProductId
 * and RestorePurchases check them before use.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine;
using com.syvefen.core.log;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using com.syvefen.fra.network.entrypoint;
using System.Text;
using Newtonsoft.Json;


namespace com.syvefen.fra.iap {
	public class InAppPurchase : IStoreListener {

		// Unity IAP objects 
		private static IStoreController _storeController;
		/// <summary>
		/// Static, so every instance reads the same pair; IsInitialized needs both to be non-null,
		/// and only OnInitialized sets them.
		/// </summary>
		private static IExtensionProvider _storeExtensionProvider;

		public static string BaseProductPath = "com.syvefen.fra.t";

        /// <summary>
        /// Parallel to Consumables by index: _prices[i] belongs to Consumables[i], so both arrays
        /// must keep the same order and length.
        /// </summary>
        private double[] _prices = new double[] { 99, 499, 999, 1999, 3999, 9999, 499 };
        /// <summary>
        /// Numeric suffixes appended to BaseProductPath to form store ids. Suffixes below 10 take
        /// the gem path in ProcessPurchase, while 11006 takes the item path.
        /// </summary>
        private static string[] Consumables = new string[] { "1", "2", "3", "4", "5", "6", "11006" };
        /// <summary>
        /// Linear search on the parsed suffix that returns the stored value divided by 100. For
        /// example, 11006 matches index 6, and 499 gives 4.99; an unknown id gives 0.0 with no
        /// warning.
        /// </summary>
        private double GetPriceForProductIdDouble(int productId)
        {
            for(int i = 0; i < Consumables.Length; i++)
            {
                if(int.Parse(Consumables[i]) == productId)
                {
                    return _prices[i] / 100.0;
                }
            }
            return 0.0;
        }

        /// <summary>
        /// Same lookup, but it returns the raw stored value as an int, e.g. 2 gives 499. Unknown
        /// ids log a warning and give 0.
        /// </summary>
        private int GetPriceForProductId(int productId)
        {
            for (int i = 0; i < Consumables.Length; i++)
            {
                if (int.Parse(Consumables[i]) == productId)
                {
                    return (int)_prices[i];
                }
            }
            Debug.LogWarning("failed to find price for " + productId);
            return 0;
        }

        private static InAppPurchase _instance = null;
		private static Action<bool> OnPurchaseDoneCallback;
		/// <summary>
		/// Lazy singleton with no locking, so it expects calls from one thread. The private
		/// constructor makes this the only way to get an instance.
		/// </summary>
		public static InAppPurchase GetInstance ()
		{
			if (_instance == null) {
				_instance = new InAppPurchase();
			}
			return _instance;
		}

        /// <summary>
        /// Takes the full store id, e.g. "com.syvefen.fra.t1", and returns the store's localized
        /// price text. Before initialization it returns an empty string.
        /// </summary>
        public string GetLocalPrice(string id)
        {
            if (IsInitialized())
            {
                Product product = _storeController.products.WithID(id);
                return product.metadata.localizedPriceString;
            }

            return string.Empty;
        }

		/// <summary>
		/// A second call after success does nothing. Initialization finishes asynchronously, so
		/// IsInitialized stays false until OnInitialized runs.
		/// </summary>
		public void InitializePurchasing() {
			if (IsInitialized()) {
				return;
			}

			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			// Registers ids such as "com.syvefen.fra.t1" and "com.syvefen.fra.t11006".
			// GetProductId relies on this format.
			foreach(string consumable in Consumables) {
				builder.AddProduct(BaseProductPath +  consumable, ProductType.Consumable);
			}

			// Passes this instance as the listener, so the store reports back through
			// OnInitialized or OnInitializeFailed and, later, through the purchase callbacks.
			UnityPurchasing.Initialize(this, builder);
		}

		private bool IsInitialized() {
			return _storeController != null && _storeExtensionProvider != null;
		}

        /// <summary>
        /// Products that ProcessPurchase returned as Pending, held until SuccessFromServer matches
        /// their receipt and confirms them.
        /// </summary>
        private List<Product> _pendingPurchases = new List<Product>();

        private InAppPurchase()
        {
        }
        /// <summary>
        /// Expects the full store id. The result arrives later through ProcessPurchase or
        /// OnPurchaseFailed, and OnPurchaseFailed clears the flag that is set here.
        /// </summary>
        public void BuyProductId(string productId) {
			if (IsInitialized ()) {
				Product product = _storeController.products.WithID (productId);
				if (product != null && product.availableToPurchase ) {
                    Storage.Instance.PlayerAccount.CurrentlyDoingIAP = true;
                    Loggers.Game.Debug ("Purchasing product asychronously: '{0}'", product.definition.id);
					_storeController.InitiatePurchase (product);

				} else {
					Loggers.Game.Debug ("BuyProductId: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			}
			else {
				Loggers.Game.Debug("BuyProductId FAIL. Not initialized.");
			}
		}

		/// <summary>
		/// Only Apple platforms are handled. Restored transactions come back through
		/// ProcessPurchase, and the callback's result only reports how the restore request itself
		/// ended.
		/// </summary>
		public void RestorePurchases() {
			if (!IsInitialized()) {
				Loggers.Game.Debug ("RestorePurchases FAIL. Not initialized.");
				return;
			}

			if (Application.platform == RuntimePlatform.IPhonePlayer || 
				Application.platform == RuntimePlatform.OSXPlayer) {
				Loggers.Game.Debug ("RestorePurchases started ...");

				var apple = _storeExtensionProvider.GetExtension<IAppleExtensions> ();
				apple.RestoreTransactions ((result) => {
					Loggers.Game.Debug ("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				});
			} else {
				Loggers.Game.Debug ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}
		}


		public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
			Loggers.Game.Debug("OnInitialized: PASS");

			_storeController = controller;
			_storeExtensionProvider = extensions;
		}


		/// <summary>
		/// Only logs. A reason not listed in the switch gets just the first message, and nothing
		/// retries initialization.
		/// </summary>
		public void OnInitializeFailed (InitializationFailureReason error) {
			Debug.Log ("Billing failed to initialize!");
			switch (error) {
			case InitializationFailureReason.AppNotKnown:
				Debug.LogError ("Is your App correctly uploaded on the relevant publisher console?");
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				Debug.Log ("Billing disabled!");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Debug.Log ("No products available for purchase!");
				break;
			}
		}

        /// <summary>
        /// Takes the last dot-separated part and drops its first character, e.g.
        /// "com.syvefen.fra.t11006" gives "t11006", then 11006.
        /// </summary>
        private int GetProductId(Product p)
        {
            var productId = p.definition.id;
            var  parts = productId.Split('.');
            var  productPart = parts[parts.Length-1];
            return int.Parse(productPart.Substring(1));
        }
        public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args) {
			Loggers.Game.Debug ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id);

            
            var playerId = Storage.Instance.PlayerAccount.PlayerId;
            var authToken = Storage.Instance.PlayerAccount.AuthToken;
            var productId = GetProductId(args.purchasedProduct);
            // Suffixes 1 to 6 are below 10 and send the gem request. 11006 sends the item request,
            // which also carries the product id.
            bool isGems = productId < 10;
            if (Application.platform == RuntimePlatform.Android)
            {
                var receipt = args.purchasedProduct.receipt;
                Loggers.Game.Info("Receipt: {0}", receipt);
                try
                {
                    // The store receipt is a JSON wrapper. On Android its Payload is itself JSON
                    // holding the purchase data and its signature, so it is parsed twice.
                    var pdr = JsonConvert.DeserializeObject <Receipt>(receipt);
                    var adr = JsonConvert.DeserializeObject<AndroidReceipt>(pdr.Payload);
                    // The signature text is encoded as UTF-8 bytes and then as Base64, e.g. "ab"
                    // becomes "YWI=". SuccessFromServer repeats the same steps for analytics.
                    byte[] byteSignature = System.Text.Encoding.UTF8.GetBytes(adr.signature);
                    var base64Signature = Convert.ToBase64String(byteSignature);
                    IapOverlay.UpdateOverlay("Contacting Arena servers", 5.0f);
                    if (isGems)
                    {
                        // The receipt is stored for recovery before the request is posted, so it
                        // is already recorded if posting throws and the catch runs.
                        Storage.Instance.InAppPurchaseRecovery.AddReceipt(ReceiptToRecover.CreateGemReceipt(adr.json, base64Signature));
                        SocialServer.Instance.PostSecureRequest(new network.message.iap.BuyGemsAndroidRequest(playerId, authToken, adr.json, base64Signature));
                    }
                    else
                    {
                        Storage.Instance.InAppPurchaseRecovery.AddReceipt(ReceiptToRecover.CreateItemReceipt(productId, adr.json, base64Signature));
                        SocialServer.Instance.PostSecureRequest(new network.message.iap.BuyItemIapAndroidRequest(playerId, authToken, productId, adr.json, base64Signature));
                    }

                }
                catch (Exception e)
                {
                    // A parse or send failure only updates the overlay and logs. The product is
                    // still added to the pending list below.
                    IapOverlay.UpdateOverlay("Failed to get receipt from Google", 5.0f);
                    Loggers.Game.Debug("Could not deserialize android receipt {0} {1}", receipt, e);
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var receipt = args.purchasedProduct.receipt;

                try
                {
                    var pdr = JsonConvert.DeserializeObject<Receipt>(receipt);
                    IapOverlay.UpdateOverlay("Contacting Arena servers", 5.0f);
                    if(isGems)
                    {
                        // On iOS the Payload string is sent as it is, with no signature. It is the
                        // value SuccessFromServer compares against later.
                        Storage.Instance.InAppPurchaseRecovery.AddReceipt(ReceiptToRecover.CreateGemReceipt(pdr.Payload, null));
                        SocialServer.Instance.PostSecureRequest(new network.message.iap.BuyGemsIosRequest(playerId, authToken, pdr.Payload));
                    }
                    else
                    {
                        Storage.Instance.InAppPurchaseRecovery.AddReceipt(ReceiptToRecover.CreateItemReceipt(productId, pdr.Payload, null));
                        SocialServer.Instance.PostSecureRequest(new network.message.iap.BuyItemIapIosRequest(playerId, authToken, productId, pdr.Payload));

                    }
                   
                }
                catch (Exception e)
                {
                    IapOverlay.UpdateOverlay("Failed to get receipt from Apple", 5.0f);
                    Loggers.Game.Debug("Could not deserialize apple receipt " + e);
                }
            }
            else
            {
                Loggers.Game.Debug("Invalid IAP platform " + Application.platform);
            }
			// All three platform branches fall through to here. The product is held and reported
			// Pending whether or not a server request went out, and the store keeps the
			// transaction open until ConfirmPendingPurchase runs.
			_pendingPurchases.Add(args.purchasedProduct);
            return PurchaseProcessingResult.Pending;
		}

        /// <summary>
        /// Builds a purchase event with fixed USD currency and quantity 1. The amount passed in is
        /// the divided price, e.g. 4.99.
        /// </summary>
        private void LogPurchaseForAppsFlyer(double amount)
        {
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("af_currency", "USD");
            eventValue.Add("af_revenue", "" + (amount * 1));
            eventValue.Add("af_quantity", "1");
            AppsFlyer.trackRichEvent("af_purchase", eventValue);
        }

        /// <summary>
        /// Receives the receipt string the server acknowledged and compares it with each pending
        /// product's iOS Payload or Android purchase JSON, the same strings ProcessPurchase posted.
        /// On a match it removes that product and logs analytics. It then breaks at once, so the
        /// removal inside the loop skips no entries.
        /// </summary>
        public void SuccessFromServer(string receiptFromServer)
        {
            Product purchasedProduct = null;

            for (int i = 0; i < _pendingPurchases.Count; i++)
            {
                var product = _pendingPurchases[i];
                var productId = product.definition.id;
                var parts = productId.Split('.');
                var productPart = parts[parts.Length - 1];
                // Same suffix parse as GetProductId, e.g. "com.syvefen.fra.t3" gives 3.
                var productIdInt = int.Parse(productPart.Substring(1));

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    var receipt = product.receipt;
                    var pdr = JsonConvert.DeserializeObject<Receipt>(receipt);

                    if (pdr.Payload == receiptFromServer)
                    {
                        purchasedProduct = product;
                        _pendingPurchases.Remove(product);
                        LogPurchaseForAppsFlyer( GetPriceForProductIdDouble(productIdInt));
                        break;
                    }
                }
                else if (Application.platform == RuntimePlatform.Android) {
                    var receipt = product.receipt;

					var pdr = JsonConvert.DeserializeObject<Receipt>(receipt);
					var adr = JsonConvert.DeserializeObject<AndroidReceipt>(pdr.Payload);

					if(receiptFromServer == adr.json) {
                        byte[] byteSignature = System.Text.Encoding.UTF8.GetBytes(adr.signature);
                        var base64Signature = Convert.ToBase64String(byteSignature);
                        purchasedProduct = product;
                        _pendingPurchases.Remove(product);
                        LogPurchaseForAppsFlyer( GetPriceForProductIdDouble(productIdInt));
                        // Passes the integer price (e.g. 499), not the divided value that was sent
                        // to the purchase event above.
                        GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay("USD", GetPriceForProductId(productIdInt), productId, productPart, "iap", adr.json, base64Signature);

                        break;
					}
				} else {
					Loggers.System.Error ("Unhandled store: {0}", Application.platform);
				}
			}

            

            // Confirming tells the store the consumable was delivered. With no match, the
            // transaction stays pending in the store.
            if (purchasedProduct != null)
            {
                Loggers.System.Info("Confirm IAP {0}", receiptFromServer);
                _storeController.ConfirmPendingPurchase(purchasedProduct);
            }
            else
            {
                Loggers.System.Info("Could not confirm IAP {0}", receiptFromServer);
            }
        }

        /// <summary>
        /// Each failure reason maps to a short overlay message shown for 3 seconds. On every
        /// failure, the flag set in BuyProductId is cleared.
        /// </summary>
        public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)  {
			Loggers.Game.Debug("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
				product.definition.storeSpecificId, failureReason);

            if (failureReason == PurchaseFailureReason.UserCancelled)
            {
                IapOverlay.UpdateOverlay("Purchase cancelled", 3.0f);
            }
            else if (failureReason == PurchaseFailureReason.PaymentDeclined)
            {
                IapOverlay.UpdateOverlay("Payment declined", 3.0f);
            }
            else if (failureReason == PurchaseFailureReason.Unknown)
            {
                IapOverlay.UpdateOverlay("Unknown failure, try again", 3.0f);
            }
            else if (failureReason == PurchaseFailureReason.PurchasingUnavailable)
            {
                IapOverlay.UpdateOverlay("Purchasing unavailable", 3.0f);
            }
            else if (failureReason == PurchaseFailureReason.ProductUnavailable)
            {
                IapOverlay.UpdateOverlay("Product no longer available", 3.0f);
            }
            else
            {
                IapOverlay.UpdateOverlay("Unknown failure, try again", 3.0f);
            }
            Storage.Instance.PlayerAccount.CurrentlyDoingIAP = false; 
		}
	}
}
