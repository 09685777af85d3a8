using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Bravavia.Serializable;

namespace Bravavia
{
    /// <summary>
    /// The avatar shop: a row per avatar class the store sells, and the touched one's details.
    /// Buying asks the server with store_buy_item, whose reply brings the new avatar.
    /// </summary>
    public class ShopAvatar : Shop
    {
        // The store item type (itid) of avatars in store_buy_item.
        protected override int ItemType { get { return 3; } }

        protected override int ItemId { get { return avatar.id; } }

        [SerializeField] private GameObject avatarList;
        [SerializeField] private GameObject avatarItem;
        [SerializeField] private Image avatarImage;
        [SerializeField] private Text avatarName;
        [SerializeField] private Text priceText;
        [SerializeField] private Button buyButton;

        private StoreAvatar avatar;

        void Awake()
        {
            buyButton.onClick.AddListener(Buy);
            // The rows find this screen by its object's name, ScreenShopAvatars.
            foreach (StoreAvatar item in JsonAssets.Store.Avatars)
            {
                Instantiate(avatarItem, avatarList.transform, false).GetComponent<AvatarListPrefab>().type = (AvatarType)item.id;
            }
        }

        /// <summary>
        /// The Striker row starts highlighted, so its details are the first shown.
        /// </summary>
        void Start()
        {
            refreshDetailAvatarScreen(AvatarType.Striker);
        }

        /// <summary>
        /// Shows the avatar's details; the other rows lose their highlight.
        /// </summary>
        public void refreshDetailAvatarScreen(AvatarType type)
        {
            foreach (AvatarListPrefab row in avatarList.GetComponentsInChildren<AvatarListPrefab>())
            {
                if (row.type != type) row.inactiveBtn();
            }
            avatar = JsonAssets.GetStoreAvatar((int)type);
            avatarImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Icon" + avatar.name);
            avatarName.text = avatar.name.ToUpper();
            priceText.text = avatar.price.ToString();
        }

        protected override void OnBought(ISFSObject data)
        {
            Utils.Avatar.AddAvatar(data.GetSFSObject("avatar"));
            UserManager.Instance.Virtcoins -= avatar.price;
        }
    }
}
