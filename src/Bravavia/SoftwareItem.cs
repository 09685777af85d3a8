/*
 * A toggle row for one store consumable. Initialize stores the consumable in Data and builds both
 * its sprite name and localized text key as "consumable" plus the id, so id 3 gives "consumable3".
 * It registers Select so that switching the toggle on passes Data to the ShopSoftware controller.
 * Start applies the shared list and line sprites.
 */
using Bravavia.Serializable;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class SoftwareItem : MonoBehaviour
    {
        [SerializeField] private Image softwareImage;
        [SerializeField] private Text softwareName;
        [SerializeField] private Image line;

        private ShopSoftware controller;

        /// <summary>
        /// Data can be set only inside this class, through Initialize.
        /// </summary>
        public StoreConsumable Data { get; private set; }

        public void Initialize(ShopSoftware controller,
            StoreConsumable consumable)
        {
            Data = consumable;

            this.controller = controller;
            softwareImage.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "consumable" + consumable.id);
            softwareName.text = MLManager.GetString("consumable" + consumable.id, true);

            GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) { Select(isOn); });
        }

        //Event that fires when Toggle is selected
        public void Select(bool activate)
        {
            if (activate)
            {
                controller.UpdateSoftwareInfo(this.Data);
            }
        }

        void Start()
        {
            GetComponent<Toggle>().image.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonListInactive");
            GetComponent<Toggle>().image.enabled = false;
            ((Image)GetComponent<Toggle>().graphic).sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HighlightBar");

            line.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");
        }
    }
}
