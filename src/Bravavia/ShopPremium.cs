using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Bravavia.Serializable;

namespace Bravavia
{
    /// <summary>
    /// The premium shop: the products sold for money through the platform's store, in two tabs,
    /// virtcoin packs and servers (the "tab" argument "servers" opens the second). A paid
    /// purchase's receipt goes to the server with store_buy_item.
    /// </summary>
    public class ShopPremium : Screen, IStoreListener
    {
        // The store item type (itid) of premium products in store_buy_item.
        private const int ItemType = 4;

        [SerializeField] private Toggle virtcoinsToggle;
        [SerializeField] private Toggle serversToggle;
        [SerializeField] private GameObject productList;
        [SerializeField] private GameObject storeItem;

        private IStoreController controller;

        void Awake()
        {
            virtcoinsToggle.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) ShowProducts(); });
            serversToggle.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) ShowProducts(); });
        }

        /// <summary>
        /// The store is asked for the products once, on the first visit.
        /// </summary>
        protected override void CustomInitialize()
        {
            ("servers".Equals(Args["tab"]) ? serversToggle : virtcoinsToggle).isOn = true;
            if (controller != null) return;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (StorePremium premium in JsonAssets.Store.Premium.Where(x => x.active))
            {
                builder.AddProduct(ProductId(premium), ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        public void BuyProduct(Product product)
        {
            controller.InitiatePurchase(product);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            ShowProducts();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Store not available: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            StorePremium premium = JsonAssets.Store.Premium.First(x => ProductId(x) == e.purchasedProduct.definition.id);
            ISFSObject parameters = new SFSObject();
            parameters.PutInt("iid", premium.id);
            parameters.PutInt("itid", ItemType);
            parameters.PutUtfString("receipt", e.purchasedProduct.receipt);
            SendExtensionRequest("store_buy_item", parameters, "Menu");
            ScreenManager.ShowSpinner();
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString("purchaseFailed"));
        }

        public override void OnExtensionResponse(BaseEvent evt)
        {
            ISFSObject data = (SFSObject)evt.Params["params"];
            if ((string)evt.Params["cmd"] != "store_buy_item") return;
            ScreenManager.HideSpinner();
            if (data.GetBool("resp"))
            {
                // A pack's virtcoins are not in the store data: the reply gives the balance, under
                // the login's key.
                UserManager.Instance.Virtcoins = data.GetLong("vc");
                SoundGUIManager.Instance.purchasedItem();
            }
            else
            {
                SoundGUIManager.Instance.playErrorButtonAudio();
                new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(data.GetInt("er")));
            }
        }

        /// <summary>
        /// Lists the products of the tab that is on (type 1 a virtcoin pack, 2 a server) that the
        /// store sells.
        /// </summary>
        private void ShowProducts()
        {
            if (controller == null) return;
            foreach (Transform child in productList.transform)
            {
                Destroy(child.gameObject);
            }
            int type = serversToggle.isOn ? 2 : 1;
            foreach (StorePremium premium in JsonAssets.Store.Premium.Where(x => x.active && x.type == type))
            {
                Product product = controller.products.WithID(ProductId(premium));
                if (product != null && product.availableToPurchase)
                {
                    Instantiate(storeItem, productList.transform, false).GetComponent<StoreItem>().Initialize(this, product);
                }
            }
        }

        private static string ProductId(StorePremium premium)
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ? premium.appStoreId : premium.googlePlayId;
        }
    }
}
