/*
 * A button for one ability slot, locked or open depending on its position among its siblings.
 * Initialize compares that 1-based position with the current avatar's AbilitySlots. An open slot
 * shows its ability's icon, or an empty panel if there is none. A locked slot shows a lock icon
 * and the level returned by Utils.Avatar.GetLevelToUnlockSlot. Clicking an open slot that holds an
 * ability asks the SelectAbilities controller to scroll to it. As with the list rows, Awake must
 * have run before Initialize.
 */
using Bravavia.Serializable;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class AbilitySlotItem : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Text levelToUnlock;
        [SerializeField] private Image AbilityImage;

        private Avatar.Ability ability;
        private SelectAbilities controller;
        private UserManager user;

        public Avatar.Ability Ability
        {
            get
            {
                return ability;
            }
        }


        private void Awake()
        {
            user = UserManager.Instance;
        }

        public void Initialize(SelectAbilities controller, 
            Avatar.Ability ability = null)
        {
            if (user == null)
            {
                Debug.Log("Please activate the object first.");
                return;
            }
            gameObject.GetComponent<Button>().image.sprite = Utils.AssetBundles.Panel01;
            gameObject.GetComponent<Button>().image.type = Image.Type.Sliced;

            this.controller = controller;
            this.ability = ability;

            //add 1 cuz its an index.
            int index = transform.GetSiblingIndex() + 1; 
            // With AbilitySlots = 2, the third sibling has index 3, so 2 >= 3 fails and unlock
            // becomes true, which selects the locked branch below. The first two siblings get
            // false and stay open.
            bool unlock = user.CurrentAvatar.AbilitySlots >= index ? false : true;

            AbilityImage.gameObject.SetActive(true);
            if (!unlock)
            {
                image.gameObject.SetActive(false);

                if (ability != null)
                {
                    string folder = "avatar/" + ability.Owner.Type + "/sprites";
                    string sprite = (ability.Type == AbilityType.Active ? "a" : "p") + ability.Id;
                   
                    AbilityImage.sprite = AssetBundlesManager.GetAsset<Sprite>(folder, sprite);
                    // The level label is hidden only when an ability fills the slot; an open empty
                    // slot keeps it active but with empty text.
                    levelToUnlock.gameObject.SetActive(false);
                }

                else
                {
                    AbilityImage.sprite = Utils.AssetBundles.Panel03;
                }

                levelToUnlock.text = string.Empty;
            }
            else
            {
                AbilityImage.sprite = Utils.AssetBundles.Panel03;
                image.sprite = Utils.AssetBundles.LockIcon;
                image.gameObject.SetActive(true);
                levelToUnlock.gameObject.SetActive(true);
                levelToUnlock.text = "LV: " + Utils.Avatar.GetLevelToUnlockSlot(index, 
                    user.CurrentAvatar.Type);
            }

            // Clearing listeners first means repeated Initialize calls leave exactly one click
            // handler.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(()=> ScrollTo());
        }

        public void ScrollTo()
        {
            // Empty or locked slots keep a null ability, so clicking them does nothing.
            if(ability != null)
            {
                controller.ScrollToAbilityItem(this.ability);
            }
        }      
    }
}
