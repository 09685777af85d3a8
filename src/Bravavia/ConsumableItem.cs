using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    /// <summary>
    /// A row of the avatar's consumables: its icon and how many are left.
    /// </summary>
    public class ConsumableItem : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Text amount;

        public Avatar.Consumable Consumable { get; private set; }

        public void Initialize(Avatar.Consumable consumable)
        {
            Consumable = consumable;
            icon.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "consumable" + consumable.Id);
            amount.text = consumable.Amount.ToString();
        }
    }
}
