/*
 * A toggle row in an ability list. Awake caches the UserManager instance, and Initialize only logs
 * and returns if that instance is null, so the object has to be awake before Initialize is called.
 * Initialize fills the icon and upper-cased name from the ability's owner type, kind and id, then
 * hooks the Toggle so that switching it on asks the SelectAbilities controller to show that
 * ability's details. Start restyles the toggle with menu sprites and hides its background image
 * and the line.
 */
using Bravavia.Serializable;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class AbilityItem : MonoBehaviour
    {
        [SerializeField] private Image abilityImage;
        [SerializeField] private Text abilityName;
        [SerializeField] private Image line;

        private Avatar.Ability ability;
        private SelectAbilities controller;
        private UserManager user;

        private bool isActivated;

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

        void Start()
        {
            GetComponent<Toggle>().image.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonListInactive");
            GetComponent<Toggle>().image.enabled = false;
            ((Image)GetComponent<Toggle>().graphic).sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HighlightBar"); ;

            line.gameObject.SetActive(false);
            isActivated = false;
        }

        public void Initialize(SelectAbilities controller, 
            Avatar.Ability ability)
        {
            if (user == null)
            {
                Debug.Log("Please activate the object first.");
                return;
            }

            this.ability = ability;
            this.controller = controller;
            string folder = "avatar/" + ability.Owner.Type + "/sprites";
            // Sprite names are "a" for active or "p" for passive, followed by the id. For example,
            // an active ability with Id 7 whose owner Type is X loads "a7" from
            // "avatar/X/sprites".
            string sprite = (ability.Type == AbilityType.Active ? "a" : "p") + ability.Id;

            // The display name comes from a different JsonAssets table for each kind, looked up by
            // the same id used for the sprite.
            string name = ability.Type == AbilityType.Active ? JsonAssets.GetAbility(ability.Id).name
                : JsonAssets.GetPassiveAbility(ability.Id).name;

            abilityImage.sprite = AssetBundlesManager.GetAsset<Sprite>(folder, sprite);
            abilityName.text = name.ToUpper();

            GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) { Select(isOn); });           
        }

        /// <summary>
        /// Only the stored ability changes here; the icon and name keep what Initialize set, but
        /// later selections send this new ability to the controller.
        /// </summary>
        public void UpdateAbility(Avatar.Ability ability)
        {
            this.ability = ability;
        }

        //Event that fires when Toggle is selected
        public void Select(bool activate)
        {
            // Only the switch to on reaches the controller; switching off does nothing.
            if (activate)
            {             
                controller.UpdateDetailCanvas(this.ability);
            }
        }
    }
}
