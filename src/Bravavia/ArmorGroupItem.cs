/*
 * Shows one armor group as a toggle row in the shop. Initialize stores the owning ShopArmor, the
 * group and the avatar type, labels the row with the group, and hooks the toggle so that switching
 * it on refreshes the controller's armor info. Start loads the menu sprites and hides the toggle's
 * background image.
 */
namespace Bravavia
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ArmorGroupItem : MonoBehaviour
    {
        [SerializeField]
        private Text armorName;
        [SerializeField]
        private Image line;

        private ShopArmor controller;
        public string Group { get; private set; }
        public AvatarType AvatarType { get; private set; }

        public void Initialize(ShopArmor controller, string group, AvatarType type)
        {
            this.controller = controller;
            Group = group;
            AvatarType = type;
            armorName.text = group;

            // Adding listener to any click or click change event.
            var toggle = GetComponent<Toggle>();
            // Each call adds one more listener, so a second call to Initialize makes every
            // switch-on refresh twice.
            toggle.onValueChanged.AddListener(delegate (bool isOn) { Select(isOn); });
        }

        public void Select(bool isOn)
        {
            if (isOn) controller.UpdateArmorInfo();
        }

        private void Start()
        {
            var toggle = GetComponent<Toggle>();
            toggle.image.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonListInactive");
            toggle.image.enabled = false;
            ((Image)toggle.graphic).sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HighlightBar");
            line.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");
        }
    }
}
