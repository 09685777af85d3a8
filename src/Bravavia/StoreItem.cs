using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace Bravavia
{
    /// <summary>
    /// A product row of the premium shop: the subclass fills its texts from the product, and its
    /// button buys the product.
    /// </summary>
    public abstract class StoreItem : MonoBehaviour
    {
        [SerializeField] protected Text nameText;
        [SerializeField] protected Text priceText;
        [SerializeField] private Button buyButton;

        public void Initialize(ShopPremium controller, Product item)
        {
            InitializeItem(controller, item);
            buyButton.onClick.AddListener(delegate { controller.BuyProduct(item); });
        }

        protected abstract void InitializeItem(ShopPremium controller, Product item);
    }
}
