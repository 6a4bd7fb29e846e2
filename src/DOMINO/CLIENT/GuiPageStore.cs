/*
 * Runs the store page: it lists the configured products, shows the player's tournament stars and
 * the discount they give, and starts purchases through Store. Opening the page can be diverted in
 * two ways: a guest first gets a sign-in prompt, and an uninitialized store starts initialization
 * instead of opening. Product entries are re-initialized lazily through a dirty flag. User-info
 * and tournament events set that flag, and it is consumed only while the page is open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiPageStore : GuiPage
    {
        public static GuiPageStore Instance;

        public GuiStoreProduct[] mProducts;

        [Tooltip("Звездность")]
        public Slider mRatingStars;

        public Text mStarsDiscountText;

        /// <summary>
        /// Dirty flag meaning the products need Init because stars or user info changed;
        /// InitProducts clears it.
        /// </summary>
        private bool mIsStarsChanged = true;

        /// <summary>
        /// While true, a guest opening the store gets the sign-in prompt. Choosing to continue
        /// clears it, and any user-info change sets it again.
        /// </summary>
        private bool mIsWithSign = true;

        //-----------------------------------------------------------------------------------
        public GuiPageStore()
        {
        }

        //-----------------------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            return EnumGuiId.PAGE_STORE;
        }

        //-----------------------------------------------------------------------------------
        public override void Init()
        {
            Instance = this;
            
            // Subscribed to static events in Init, so updates arrive even while the page is
            // closed; in that case they only mark the products dirty.
            UserInfoClient.OnUserInfoChanged += OnUserInfoChanged;
            UserInfoClient.OnTournamentChanged += OnTournamentChanged;

            base.Init();
        }

        //-----------------------------------------------------------------------------------
        private void OnUserInfoChanged()
        {
            mIsStarsChanged = true;
            mIsWithSign = true;
            InitProducts();
        }

        //-----------------------------------------------------------------------------------
        public sealed override bool HasInfo()
        {
            return true;
        }

        //-----------------------------------------------------------------------------------
        public sealed override string InfoAssetName()
        {
            return "page_store_";
        }

        //-----------------------------------------------------------------------------------
        public override void Select(GuiPage _prevPage)
        {
            // The prompt is shown instead of the store page and is given _prevPage. Its handlers
            // are OnContinuePurchase, OnSign and OnCancelPurchase.
            if (UserInfoClient.Instance.IsGuest() && mIsWithSign)
            {
                GuiPageOkCancel.Instance.Select(_prevPage, EnumGuiId.STORE_NOT_SIGNED,
                    OnContinuePurchase, OnSign, EnumGuiId.CONTINUE_PURCHASING, EnumGuiId.SIGN, OnCancelPurchase, false);
                return;
            }

            // Input is blocked while the store initializes, and the page does not open on this
            // call.
            if (!Store.Instance.IsInitialized())
            {
                GuiManager.Instance.ProcessInput(false, EnumGuiId.STORE_INITIALIZE);
                Store.Instance.Initialize(true);
                return;
            }

            mRatingStars.value = UserInfoClient.Instance.mTournamentStars;

            // The discount value is five per star; for example, 3 stars passes 15 to the
            // STARS_DISCOUNT text.
            mStarsDiscountText.text = LocalizeManager.GetGuiText(EnumGuiId.STARS_DISCOUNT,
                UserInfoClient.Instance.mTournamentStars * 5);

            base.Select(_prevPage);

            // Called after base.Select, so the page already counts as selected and dirty products
            // get refreshed.
            InitProducts();
        }

        //-----------------------------------------------------------------------------------
        private void InitProducts()
        {
            // Does nothing unless the products are dirty and the page is open; a hidden page keeps
            // the flag set until the next Select.
            if (!mIsStarsChanged || !mIsSelected)
                return;

            foreach (GuiStoreProduct product in mProducts)
            {
                product.Init();
            }
            mIsStarsChanged = false;
        }

        //-----------------------------------------------------------------------------------
        private void OnTournamentChanged(bool _isActive)
        {
            // Only a tournament becoming inactive affects the products; activation is ignored.
            if (_isActive)
                return;
            mIsStarsChanged = true;
            if (mIsSelected)
                InitProducts();
        }

        //-----------------------------------------------------------------------------------
        public void OnPurchaseProduct(GuiStoreProduct _product)
        {
            Store.Instance.PurchaseProduct(_product.mProductType);
        }

        //-----------------------------------------------------------------------------------
        private void OnSign()
        {
            GuiManager.Instance.ProcessInput(false, EnumGuiId.AUTHORIZATION);
            GameManagerClientLobby.Instance.SignAccount();
        }

        //-----------------------------------------------------------------------------------
        private void OnContinuePurchase()
        {
            // Skips the guest prompt on the re-entered Select, which then goes on to the
            // initialization check and opening, using mPrevPage.
            mIsWithSign = false;
            Select(mPrevPage);
        }

        //-----------------------------------------------------------------------------------
        private void OnCancelPurchase()
        {
            GuiManager.Instance.SelectPage(EnumLobbyPage.GAMES);
        }

        //-----------------------------------------------------------------------------------
        public EnumGuiId GetProductNameId(int _productId)
        {
            // Linear search by product type: the first match wins, and EnumGuiId.COUNT signals
            // that no product matched.
            foreach (GuiStoreProduct product in mProducts)
            {
                if (_productId == (int)product.mProductType)
                {
                    return product.mNameId.mId;
                }
            }
            return EnumGuiId.COUNT;
        }

        //-----------------------------------------------------------------------------------
        public string GetProductName(int _productId)
        {
            // Returns the name currently shown on the product's label, or an empty string when no
            // product has this type.
            foreach (GuiStoreProduct product in mProducts)
            {
                if (_productId == (int)product.mProductType)
                {
                    return product.mName.text;
                }
            }
            return string.Empty;
        }
    }
}
