/*
 * Wraps Unity IAP for one non-consumable remove-ads product. Init registers the product with
 * store-specific IDs and starts asynchronous initialization, with this object as the store
 * listener. Once OnInitialized stores the controller and extension provider, purchasing, price
 * lookup and restore become usable; before that they log and do nothing or return a placeholder.
 * ProcessPurchase validates the receipt locally, raises OnPurchaseCompleted and, when the receipt
 * decodes as JSON with a payload, runs the remove-ads follow-up that clears the banner. A loading
 * popup on GameManager is shown when a purchase or restore starts and hidden by the purchase,
 * failure or restore callbacks.
 */
using System.Collections.Generic;

using GarnoNo;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace GarnoNo
{
    public class PurchaseManager : MonoSingleton<PurchaseManager>, IStoreListener
    {
        /// <summary>
        /// Raised with the product definition id after a purchase passes receipt validation, and by
        /// MockAdsPurchase with "removeads".
        /// </summary>
        public UnityAction<string> OnPurchaseCompleted;
        /// <summary>
        /// Raised from OnInitialized before IsIAPInitialized is set, so handlers still read that
        /// property as false.
        /// </summary>
        public UnityAction OnPurchaseInitialized;

        /// <summary>
        /// Set only in OnInitialized and null until then; IsInitialized and CheckIfItemPurchased
        /// test it before using the store.
        /// </summary>
        private IStoreController controller;
        private IExtensionProvider extensions;

        /// <summary>
        /// Set by MockAdsPurchase to make HasAds false without any receipt; it is a plain field, so
        /// it lasts only for this instance.
        /// </summary>
        private bool isNoAdsMocked;
        private bool isSubActive;

        public bool IsIAPInitialized { get; private set; }

        public bool HasAds
        {
            get
            {
                // Ads show only while all three hold: no mock purchase, no removeads receipt that
                // passes validation, and no active subscription. Before initialization the receipt
                // check returns false, so a buyer still counts as having ads until the store is
                // ready.
                return !isNoAdsMocked && !CheckIfItemPurchased("removeads") && !IsSubActive;
            }
        }

        public bool IsSubActive
        {
            get => isSubActive;
            private set => isSubActive = value;
        }

        public override void Init()
        {
            // "removeads" is the id that Purchase and CheckIfItemPurchased use; the IDs map
            // supplies the store-specific id for Google Play and the plain id for the Mac App
            // Store.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct("removeads", ProductType.NonConsumable, new IDs
                                                                       {
                                                                           { "com.garnono.idledestruction.removeads", GooglePlay.Name },
                                                                           { "removeads", MacAppStore.Name }
                                                                       });

            // Initialization finishes later through OnInitialized or OnInitializeFailed, so the
            // controller is still null when the next line runs.
            UnityPurchasing.Initialize(this, builder);
            IsSubActive = CheckIfSubscriptionIsActive();
        }

    #region Public methods

        public void RemoveAds()
        {
            Purchase("removeads");
        }

        /// <summary>
        /// Needs initialization and a known product that the store marks available; otherwise it
        /// only logs. On success the loading popup stays up until ProcessPurchase or
        /// OnPurchaseFailed hides it.
        /// </summary>
        public void Purchase(string productId)
        {
            if (IsInitialized())
            {
                var product = controller.products.WithID(productId);
                Debug.Log("Definition Id " + product?.definition.id);

                if (product != null && product.availableToPurchase)
                {
                    ShowLoadingPopup();
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    controller.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("Purchase: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("Purchase FAIL. Not initialized.");
            }
        }

        /// <summary>
        /// Returns the store's localized price string, or "-" before initialization.
        /// </summary>
        public string GetItemPriceText(string itemId)
        {
            return IsInitialized()
                       ? controller.products.WithID(itemId).metadata.localizedPriceString
                       : "-";
        }

        /// <summary>
        /// True only when the store holds a receipt for the product and that receipt passes local
        /// validation.
        /// </summary>
        public bool CheckIfItemPurchased(string itemId)
        {
            if (controller != null)
            {
                var item = controller.products.WithID(itemId);

                if (item != null && item.hasReceipt)
                {
                    return IsReceiptValid(item.receipt);
                }
            }

            return false;
        }

        private bool CheckIfSubscriptionIsActive()
        {
            return false;
        }

        /// <summary>
        /// Only IAPSecurityException counts as invalid; any other exception from the validator
        /// propagates to the caller.
        /// </summary>
        private static bool IsReceiptValid(string receipt)
        {
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            try
            {
                validator.Validate(receipt);
                return true;
            }
            catch (IAPSecurityException)
            {
                return false;
            }
        }

        /// <summary>
        /// Only iPhone is handled. The callback just logs and hides the popup; any restored
        /// products are delivered through ProcessPurchase.
        /// </summary>
        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Debug.Log("RestorePurchases started ...");
                ShowLoadingPopup();
                var apple = extensions.GetExtension<IAppleExtensions>();

                apple.RestoreTransactions((bool result) => {
                    if (result)
                    {
                        Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                    }

                    HideLoadingPopup();
                });
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

    #endregion

    #region IStoreListener overrides

        /// <summary>
        /// Both references are stored first because IsInitialized needs both, so
        /// OnPurchaseInitialized handlers can already purchase or read prices.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;
            IsSubActive = CheckIfSubscriptionIsActive();

            OnPurchaseInitialized?.Invoke();
            IsIAPInitialized = true;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }

        /// <summary>
        /// A failed validation only skips the unlock steps. The popup is still hidden and Complete
        /// is returned, so the store treats the transaction as finished either way.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var validPurchase = true;

            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            try
            {
                var result = validator.Validate(e.purchasedProduct.receipt);

                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                validPurchase = false;
            }

            if (validPurchase)
            {
                IsSubActive = CheckIfSubscriptionIsActive();

                Debug.Log("Starts Here");
                Debug.Log("Id" + e.purchasedProduct.definition.id);
                Debug.Log("Currency " + e.purchasedProduct.metadata.isoCurrencyCode);
                Debug.Log("localizedPrice " + e.purchasedProduct.metadata.localizedPrice);
                Debug.Log("transactionID " + e.purchasedProduct.transactionID);

                OnPurchaseCompleted?.Invoke(e.purchasedProduct.definition.id);

                var priceString = e.purchasedProduct.metadata.localizedPriceString;
                var currencyCode = e.purchasedProduct.metadata.isoCurrencyCode;
                // The unified receipt is JSON whose Payload field holds a further JSON string; its
                // json and signature entries are read. If either decode yields null, the follow-up
                // is skipped.
                var googleJson = (Dictionary<string, object>) MiniJson.JsonDecode(e.purchasedProduct.receipt);

                if (googleJson != null)
                {
                    var payload = (string) googleJson["Payload"];
                    var productId = e.purchasedProduct.definition.id;

                    var unitPrice = 0.0;
                    // unitPrice stays 0 when the localized string isn't a plain number; for
                    // example, "$0.99" fails to parse because of the currency symbol.
                    double.TryParse(priceString, out unitPrice);

                    var googlePlayInform = (Dictionary<string, object>) MiniJson.JsonDecode(payload);
                    if (googlePlayInform != null)
                    {
                        const int quantity = 1;
                        var receipt = (string) googlePlayInform["json"];
                        var signature = (string) googlePlayInform["signature"];

                        CompletedAndroidPurchase(productId, currencyCode, quantity, unitPrice, receipt, signature);
                    }
                }
            }

            HideLoadingPopup();
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Only the removeads product has an effect, which is clearing the banner; the other
        /// arguments aren't read.
        /// </summary>
        private static void CompletedAndroidPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string Receipt, string Signature)
        {
            if (ProductId == "removeads")
            {
                AdsManager.Instance.ClearBanner();
            }
        }

        private static void CompletedIosPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt)
        {
            if (ProductId == "removeads")
            {
                AdsManager.Instance.ClearBanner();
            }
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            if (p == PurchaseFailureReason.PurchasingUnavailable)
            {
            }

            HideLoadingPopup();
        }

        private void ShowLoadingPopup()
        {
            GameManager.Instance.ShowLoadingPopup();
        }

        private void HideLoadingPopup()
        {
            GameManager.Instance.HideLoadingPopup();
        }

        /// <summary>
        /// Both references arrive together in OnInitialized.
        /// </summary>
        public bool IsInitialized()
        {
            return controller != null && extensions != null;
        }

        /// <summary>
        /// Simulates the remove-ads purchase without the store. It sets the flag HasAds reads,
        /// clears the banner and raises OnPurchaseCompleted, but skips receipt validation and the
        /// loading popup.
        /// </summary>
        public void MockAdsPurchase()
        {
            isNoAdsMocked = true;
            CompletedAndroidPurchase("removeads", string.Empty, 0, 0.0, string.Empty, string.Empty);
            OnPurchaseCompleted?.Invoke("removeads");
        }

    #endregion
    }
}
