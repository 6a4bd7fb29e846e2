/*
 * Registers each product enum value, except the four marker values, as a consumable under its
 * numeric id. It starts Unity IAP on demand, looks up localized prices and starts purchases.
 * Receipts go to the lobby connection, and each purchase is held pending until PurchaseComplete
 * confirms it by transaction id. The controller and extensions are static, set by OnInitialized
 * and cleared on failure. mIsSelectStorePage carries a request to open the store page from
 * Initialize to whichever init callback arrives.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DOMINO.CLIENT
{
    public class Store : IStoreListener
    {
        /// <summary>
        /// Set by the constructor, so the most recently constructed Store is the one reachable
        /// here.
        /// </summary>
        public static Store Instance = null;

        /// <summary>
        /// Non-null exactly when Unity IAP reported success; IsInitialized depends on this alone.
        /// </summary>
        private static IStoreController    sController;
        private static IExtensionProvider  sExtensions;
        private ConfigurationBuilder       mBuilder;
        /// <summary>
        /// Read and then cleared by OnInitialized or OnInitializeFailed, so the store page or an
        /// error opens at most once per request.
        /// </summary>
        private bool                       mIsSelectStorePage = false;
        /// <summary>
        /// Cached from the first currency match and reused by later calls without checking the
        /// product's currency again.
        /// </summary>
        private RegionInfo                 mCurRegion = null;

        /// <summary>
        /// Purchases sent to the server and awaiting PurchaseComplete, keyed by transaction id; a
        /// repeated id overwrites the earlier entry.
        /// </summary>
        private Dictionary<string, Product> mPendingProducts = new Dictionary<string, Product>();

        public Store()
        {
            Instance = this;
            mBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // The id used for every store equals the enum's numeric value; for example, a value of
            // 7 is registered as "7" for Google Play, Mac App Store and Facebook.
            foreach (EnumStoreProductDesc type in Enum.GetValues(typeof(EnumStoreProductDesc)))
            {
                if (type == EnumStoreProductDesc.CHIPS_START ||
                    type == EnumStoreProductDesc.CHIPS_END ||
                    type == EnumStoreProductDesc.VIP_END ||
                    type == EnumStoreProductDesc.NONE)
                    continue;

                string id = ((int)type).ToString();
                mBuilder.AddProduct(id, ProductType.Consumable,
                    new IDs() 
                    { 
                        { id, GooglePlay.Name },
                        { id, MacAppStore.Name },
                        { id, FacebookStore.Name }
                    }
                );
            }
        }

        //  Call Initialize if not initilaized before
        public void Initialize(bool _isSelectStorePage = false)
        {
            // When already initialized there is no second UnityPurchasing.Initialize call, and the
            // page switch happens at once.
            if (IsInitialized())
            {
                if (_isSelectStorePage)
                {
                    GuiManager.Instance.SelectPage(EnumLobbyPage.STORE);
                    mIsSelectStorePage = false;
                }
                return;
            }
            // Must be stored before the Initialize call because the callbacks read it.
            mIsSelectStorePage = _isSelectStorePage;
            UnityPurchasing.Initialize(this, mBuilder);
        }

        public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
        {
            sController = _controller;
            sExtensions = _extensions;
            if (mIsSelectStorePage)
            {
                GuiManager.Instance.SelectPage(EnumLobbyPage.STORE);
                mIsSelectStorePage = false;
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // With the controller cleared, IsInitialized stays false, so a later Initialize call
            // tries again.
            sController = null;
            sExtensions = null;
            if (mIsSelectStorePage)
            {
                GuiManager.Instance.ShowMessage(EnumGuiId.STORE_INITIALIZE_ERROR, error.ToString());
                mIsSelectStorePage = false;
            }
        }

        public bool IsInitialized()
        {
            return sController != null;
        }

        public string GetLocalizedPrice(EnumStoreProductDesc _type)
        {
            // Values below 25 are shifted by the user's tournament stars; for example, value 3
            // with mTournamentStars 2 looks up id "5".
            string id = (int)_type < 25 ? ((int)_type + UserInfoClient.Instance.mTournamentStars).ToString() : ((int)_type).ToString();
            Product product = sController.products.WithID(id);
            if (product == null || !product.availableToPurchase)
                return null;
            ProductMetadata meta = product.metadata;
            if (meta == null)
                return null;

            // The first call scans the specific cultures for a region whose ISO currency matches
            // the product's code and caches the first match. If none matches, the bare price is
            // returned and the next call scans again.
            if (mCurRegion == null)
            {
                foreach (System.Globalization.CultureInfo ci in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures))
                {
                    if (ci.Name.Length > 0 && !ci.IsNeutralCulture)
                    {
                        RegionInfo region = new System.Globalization.RegionInfo(ci.Name);
                        if (String.Equals(region.ISOCurrencySymbol, meta.isoCurrencyCode, StringComparison.OrdinalIgnoreCase))
                        {
                            mCurRegion = region;
                            return meta.localizedPriceString + " " + mCurRegion.CurrencySymbol;
                        }
                    }
                }
            }
            else
            {
                return meta.localizedPriceString + " " + mCurRegion.CurrencySymbol;
            }
            return meta.localizedPriceString;
        }

        static string FixBase64String(string str)
        {
            // Pads to a multiple of four and maps the URL-safe characters to the standard Base64
            // alphabet; for example, "ab-_c" becomes "ab-_c===" and then "ab+/c===".
            while (str.Length % 4 != 0)
                str = str.PadRight(str.Length + 1, '=');
            return str.Replace("-", "+").Replace("_", "/");
        }

        public void PurchaseProduct(EnumStoreProductDesc _type)
        {
            if (!IsInitialized())
            {
                GuiManager.Instance.ShowMessage(EnumGuiId.STORE_INITIALIZE_ERROR, "NOT_INITIALIZED");
                return;
            }
            // Uses the same id derivation as GetLocalizedPrice, so the price shown and the product
            // bought match.
            string id = (int)_type < 25 ? ((int)_type + UserInfoClient.Instance.mTournamentStars).ToString() : ((int)_type).ToString();
            Product product = sController.products.WithID(id);
            if (product != null && product.availableToPurchase)
            {
                try
                {
                    // The user id is passed as the purchase's payload string.
                    sController.InitiatePurchase(product, UserInfoClient.Instance.mUserId.ToString());
                }
                catch (System.Exception ex)
                {
                    GuiManager.Instance.ShowMessage(EnumGuiId.STORE_INITIALIZE_ERROR, ex.Message);
                }
                GuiManager.Instance.ProcessInput(true, EnumGuiId.LOADING);
            }
            else
            {
                GuiManager.Instance.ShowMessage(EnumGuiId.STORE_BAD_ITEM, null, EnumGuiId.OK);
            }
        }

        /// <summary>
        /// Every path returns Pending, so Unity IAP keeps the transaction open until
        /// ConfirmPendingPurchase runs in PurchaseComplete.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // Without a lobby connection the disconnect handler runs and the purchase is not
            // recorded in mPendingProducts.
            if (UserInfoClient.sLobbyConnectionClient == null)
            {
                UserInfoClient.Instance.OnLobbyDisConnect();
                return PurchaseProcessingResult.Pending;
            }

            // Stored before the receipt is sent so that the server's reply can find the product by
            // transaction id.
            mPendingProducts[e.purchasedProduct.transactionID] = e.purchasedProduct;
            UserInfoClient.sLobbyConnectionClient.SendProcessPurchase(e.purchasedProduct.receipt);
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            GuiManager.Instance.ShowMessage(EnumGuiId.STORE_INITIALIZE_ERROR, p.ToString());
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                return;
            }

            // Only iOS and macOS players trigger a restore; on other platforms the method does
            // nothing.
            if (Application.platform == RuntimePlatform.IPhonePlayer 
                || Application.platform == RuntimePlatform.OSXPlayer)
            {
                var apple = sExtensions.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
            }
        }

        /// <summary>
        /// Takes the transaction id the server finished with. Unknown ids, or an uninitialized
        /// store, are ignored; removing the entry after confirming makes a repeat call a no-op.
        /// </summary>
        public void PurchaseComplete(string _transactionId)
        {
            if (!IsInitialized())
                return;

            Product product;
            if (mPendingProducts.TryGetValue(_transactionId, out product))
            {
                sController.ConfirmPendingPurchase(product);
                mPendingProducts.Remove(_transactionId);
            }
        }
    }
}
