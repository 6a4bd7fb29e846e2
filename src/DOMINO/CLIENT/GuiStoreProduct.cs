/*
 * Shows one store product's localized price. Init must be called to refresh the entry, and it
 * hides the whole entry when the store returns no price for that product type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiStoreProduct : MonoBehaviour
    {
        public EnumStoreProductDesc mProductType;
        public Text mPriceText;
        public GuiLocalizedText mNameId;
        public Text mName;
        public void Init()
        {
            string localizedPrice = Store.Instance.GetLocalizedPrice(mProductType);
            // A null or empty price means the product is unavailable, so the entry is hidden
            // rather than left showing old text.
            if (string.IsNullOrEmpty(localizedPrice))
            {
                gameObject.SetActive(false);
                return;
            }
            mPriceText.text = localizedPrice;
            gameObject.SetActive(true);
        }
    }
}
