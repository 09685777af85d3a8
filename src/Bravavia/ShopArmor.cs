using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Bravavia.Serializable;

namespace Bravavia
{
    /// <summary>
    /// The armour shop: the armour groups the store sells for the current avatar's class, the
    /// colours of the chosen group, and the chosen armour worn by the preview avatar until the
    /// screen is left. Buying asks the server with store_buy_item.
    /// </summary>
    public class ShopArmor : Shop
    {
        // The store item type (itid) of armour in store_buy_item.
        protected override int ItemType { get { return 2; } }

        protected override int ItemId { get { return armor.id; } }

        [SerializeField] private GameObject armorGroupList;
        [SerializeField] private GameObject armorGroupItem;
        [SerializeField] private GameObject armorColorList;
        [SerializeField] private GameObject armorColorItem;
        [SerializeField] private Text armorName;
        [SerializeField] private Text priceText;
        [SerializeField] private Button buyButton;

        private Armor armor;

        void Awake()
        {
            canDisplayAvatar = true;
            buyButton.onClick.AddListener(Buy);
        }

        protected override void CustomInitialize()
        {
            AvatarType type = UserManager.Instance.CurrentAvatar.Type;
            Clear(armorGroupList);
            ArmorGroupItem first = null;
            // Group names repeat across classes, so each row keeps its class too.
            foreach (string group in Armors(type, null).Select(x => x.groupName).Distinct())
            {
                var item = Instantiate(armorGroupItem, armorGroupList.transform, false).GetComponent<ArmorGroupItem>();
                item.Initialize(this, group, type);
                if (first == null) first = item;
            }
            if (first != null) first.GetComponent<Toggle>().isOn = true;
        }

        /// <summary>
        /// The preview avatar wears its own armour again, unless it left with the scene.
        /// </summary>
        protected override void CustomFinalize()
        {
            if (AvatarManager.Instance == null) return;
            Avatar avatar = UserManager.Instance.CurrentAvatar;
            IAvatar model = AvatarManager.Instance.IAvatar;
            model.ChangeHead(avatar.HeadArmorId);
            model.ChangeBody(avatar.TorsoArmorId);
            model.ChangeArms(avatar.ArmArmorId);
            model.ChangeLegs(avatar.FeetArmorId);
        }

        /// <summary>
        /// Lists the colours of the group whose row is on, and puts the first one on.
        /// </summary>
        public void UpdateArmorInfo()
        {
            ArmorGroupItem group = armorGroupList.GetComponentsInChildren<ArmorGroupItem>().First(x => x.GetComponent<Toggle>().isOn);
            Clear(armorColorList);
            ArmorColorItem first = null;
            foreach (Armor armor in Armors(group.AvatarType, group.Group))
            {
                var item = Instantiate(armorColorItem, armorColorList.transform, false).GetComponent<ArmorColorItem>();
                item.Initialize(this, armor);
                if (first == null) first = item;
            }
            // A swatch listens from its Start on, so the first colour is put on here.
            first.GetComponent<Toggle>().isOn = true;
            PutOnArmor(first.Data);
        }

        public void PutOnArmor(Armor armor)
        {
            this.armor = armor;
            IAvatar model = AvatarManager.Instance.IAvatar;
            model.ChangeHead(armor.id);
            model.ChangeBody(armor.id);
            model.ChangeArms(armor.id);
            model.ChangeLegs(armor.id);
            armorName.text = armor.name.ToUpper();
            priceText.text = Price(armor).ToString();
        }

        protected override void OnBought(ISFSObject data)
        {
            // An armour is its four pieces, as the daily reward gives it.
            for (int i = 1; i < 5; i++)
            {
                UserManager.Instance.CurrentAvatar.AddItem(new Avatar.ArmorPiece { ArmorId = armor.id, PieceId = i }, true);
            }
            UserManager.Instance.Virtcoins -= Price(armor);
        }

        /// <summary>
        /// The armours on sale for the class, in the store's order; all groups when group is null.
        /// </summary>
        private static IEnumerable<Armor> Armors(AvatarType type, string group)
        {
            return JsonAssets.Store.Armor.OrderBy(x => x.order).Select(x => JsonAssets.GetArmor(x.id))
                .Where(x => x.avatarType == (int)type && (group == null || x.groupName == group));
        }

        /// <summary>
        /// Without a fixed price, the price is per level of the current avatar.
        /// </summary>
        private static int Price(Armor armor)
        {
            StoreArmor item = JsonAssets.Store.Armor.First(x => x.id == armor.id);
            return item.fixedPrice ? item.price : item.price * UserManager.Instance.CurrentAvatar.Level;
        }

        private static void Clear(GameObject list)
        {
            foreach (Transform child in list.transform)
            {
                Destroy(child.gameObject);
            }
            // Destroy acts at the end of the frame; detached now, the old rows are left out of the
            // lookups that follow.
            list.transform.DetachChildren();
        }
    }
}
