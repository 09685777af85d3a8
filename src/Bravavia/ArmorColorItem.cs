/*
 * Shows one armor color swatch in the shop. Initialize stores the ShopArmor controller and the
 * Armor data and tints the swatch with its color. Start loads the swatch sprites and hooks the
 * Toggle, and switching the toggle on makes the controller put that armor on.
 */
using Bravavia.Serializable;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class ArmorColorItem : MonoBehaviour {
        [SerializeField] private Image color;

        public Armor Data { get; private set; }

        private ShopArmor controller;

        public void Initialize(ShopArmor controller, Armor data) {
            this.controller = controller;

            Data = data;

            this.color.color = data.RGBAColor;
        }

        private void Start() {
            this.color.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ColorPick");
            ((Image)GetComponent<Toggle>().graphic).sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ColorPickHighlight");
            GetComponent<Toggle>().onValueChanged.AddListener((isOn) => { Select(isOn); });
        }

        /// <summary>
        /// Only switching on does anything; switching off puts nothing on. Initialize must have run
        /// before this, since the controller is read here.
        /// </summary>
        private void Select(bool isOn) {
            if (isOn) {
                controller.PutOnArmor(Data);
            }
        }
    }
}
