using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Bravavia.Serializable;

namespace Bravavia
{
    /// <summary>
    /// The software shop: the consumables the store sells, and the chosen one's details. Buying
    /// asks the server with store_buy_item; a bought consumable joins the current avatar's.
    /// </summary>
    public class ShopSoftware : Shop
    {
        // The store item type (itid) of consumables in store_buy_item, as SelectAvatar.BuyHealth
        // sends it.
        protected override int ItemType { get { return 1; } }

        protected override int ItemId { get { return consumable.id; } }

        [SerializeField] private GameObject softwareList;
        [SerializeField] private GameObject softwareItem;
        [SerializeField] private Image softwareImage;
        [SerializeField] private Text softwareName;
        [SerializeField] private Text softwareDescription;
        [SerializeField] private Text priceText;
        [SerializeField] private Button buyButton;

        private StoreConsumable consumable;

        void Awake()
        {
            buyButton.onClick.AddListener(Buy);
            foreach (StoreConsumable item in JsonAssets.Store.Consumables.OrderBy(x => x.order))
            {
                Instantiate(softwareItem, softwareList.transform, false).GetComponent<SoftwareItem>().Initialize(this, item);
            }
        }

        /// <summary>
        /// Prices can follow the current avatar's level, so the details are shown again on each
        /// visit; the first time, those of the first consumable.
        /// </summary>
        protected override void CustomInitialize()
        {
            if (consumable == null)
                softwareList.GetComponentsInChildren<Toggle>()[0].isOn = true;
            else
                UpdateSoftwareInfo(consumable);
        }

        public void UpdateSoftwareInfo(StoreConsumable consumable)
        {
            this.consumable = consumable;
            softwareImage.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "consumable" + consumable.id);
            softwareName.text = MLManager.GetString("consumable" + consumable.id, true);
            softwareDescription.text = MLManager.GetString("consumableDescription" + consumable.id);
            priceText.text = Price(consumable).ToString();
        }

        protected override void OnBought(ISFSObject data)
        {
            UserManager.Instance.CurrentAvatar.AddItem(new Avatar.Consumable { Id = consumable.id, Amount = 1 }, true);
            UserManager.Instance.Virtcoins -= Price(consumable);
        }

        /// <summary>
        /// Without a fixed price, the price is per level of the current avatar, as the heal's in
        /// SelectAvatar.
        /// </summary>
        private static int Price(StoreConsumable consumable)
        {
            return consumable.fixedPrice ? consumable.price : consumable.price * UserManager.Instance.CurrentAvatar.Level;
        }
    }
}
