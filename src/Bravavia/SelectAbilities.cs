/*
 * Lets the player choose which of the current avatar's active and passive abilities are switched
 * on, shows details of one ability, and sends the final choice to the server when leaving.
 * CustomInitialize records which ability ids are active on entry, then coroutines build or reuse
 * the ability list and slot items and select the first ability. UpdateDetailCanvas shows one
 * ability and wires the activation toggle to ActivateAbility, which changes the avatar's state
 * locally and refreshes the slots through UpdateAbilitySlot. OnBack sends a "habilidades_update"
 * request, and OnExtensionResponse restores the recorded ids if the server refuses it.
 * CustomFinalize clears the record and the toggle listeners, so the next visit starts fresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Core;
using Bravavia.Serializable;

namespace Bravavia {
    public class SelectAbilities : Screen {

        // Detail canvas
        [SerializeField] private Image abilitiesContainer;
        [SerializeField] private Image detailContainer;
        [SerializeField] private Image detailImageMask;
        [SerializeField] private Image detailImage;
        [SerializeField] private Text detailName;
        [SerializeField] private Text detailDescription;
        [SerializeField] private Text detailStats;
        [SerializeField] private Image pcIcon;
        [SerializeField] private Text pcValue;
        [SerializeField] private Toggle pageToggle;
        [SerializeField] private Image topLine;
        [SerializeField] private Image bottomLine;

        // Abilities list
        [SerializeField] private Image abilitySlotsContainer;
        [SerializeField] private GameObject abilitiesList;
        [SerializeField] private GameObject abilitySlotsList;
        [SerializeField] private GameObject abilityItem;
        [SerializeField] private GameObject abilitySlotItem;

        // Buttons and icons
        [SerializeField] private Toggle activateToggle;
        [SerializeField] private Image activateButton;
        [SerializeField] private Image powerIcon;

        /// <summary>
        /// Cached in Awake; every read and write of avatar state on this screen goes through it.
        /// </summary>
        private UserManager user;

        private Avatar.Ability ability;

        public Avatar.Ability Ability {
            get { return ability; }
        }

        /// <summary>
        /// Created on the first CustomInitialize and kept afterwards; it builds the text of the
        /// stats page.
        /// </summary>
        private SkillStats skillStats;

        /// <summary>
        /// The ability the activation toggle acts on. UpdateDetailCanvas and InitializeAbilities
        /// set it, and CustomFinalize clears it.
        /// </summary>
        private Avatar.Ability currentAbilitySelected;
        /// <summary>
        /// Ids that were active when the screen opened, restored if the server rejects the update.
        /// The lists are created in Awake because CustomInitialize only appends to them.
        /// </summary>
        private List<int> activatedAbilitiesBackup;
        private List<int> activatedPassiveAbilitiesBackup;

        /// <summary>
        /// The flag is set before sending, and the screen is left from OnExtensionResponse through
        /// BackImmediately once the reply arrives.
        /// </summary>
        public override void OnBack() {
            BackButton.skipGoToPreviousScreen = true;
            SendChangesToServer();
        }

        public override void OnExtensionResponse(BaseEvent evt) {
            ScreenManager.HideSpinner();

            string cmd = (string)evt.Params["cmd"];
            ISFSObject sfsObject = (SFSObject)evt.Params["params"];

            // resp is read before cmd is checked, so every reply handled here must carry it.
            bool resp = sfsObject.GetBool("resp");
            if (cmd.Equals("habilidades_update")) {
                if (!resp) {
                    int er = sfsObject.GetInt("er");
                    var popUp = new PopUp.Builder(PopUpType.OneButton, "PopUp");
                    popUp.BuildGenericOneButtonPopUp(MLManager.GetString(er));

                    // Reset the selected abilities from the previous state
                    var allAbilities = user.CurrentAvatar.Abilities.Concat(user.CurrentAvatar.PassiveAbilities);
                    // Clearing every flag first means an ability switched on during this visit but
                    // missing from the backups ends up off.
                    foreach (var ability in allAbilities)
                        ability.IsActivated = false;

                    foreach (var abilityId in activatedAbilitiesBackup)
                        user.CurrentAvatar.ActivateAbility(abilityId);
                    foreach (var abilityId in activatedPassiveAbilitiesBackup)
                        user.CurrentAvatar.ActivatePassiveAbility(abilityId);
                }
                // Reached on success and on failure, so the screen is left whenever this command
                // gets a reply.
                BackButton.BackImmediately();
            }
        }

        public void UpdateDetailCanvas(Avatar.Ability ability) {
            // Listeners are removed before isOn is set below, so showing an ability cannot switch
            // it on or off; currentAbilitySelected already points at the new ability by then.
            activateToggle.onValueChanged.RemoveAllListeners();

            // For an active ability with Id 3 the sprite is "sa3" and the text key "abilityA3"; a
            // passive one gives "sp3" and "abilityP3", all in the bundle for the avatar's type.
            var assetBundle = "avatar/" + UserManager.Instance.CurrentAvatar.Type + "/sprites";
            var spriteName = (ability.Type == AbilityType.Active ? "sa" : "sp") + ability.Id;
            this.detailImage.sprite = AssetBundlesManager.GetAsset<Sprite>(assetBundle, spriteName);
            var abilityName = ability.Type == AbilityType.Active
                ? JsonAssets.GetAbility(ability.Id).name
                : JsonAssets.GetPassiveAbility(ability.Id).name;
            this.detailName.text = abilityName.ToUpper();
            var mlDetail = (ability.Type == AbilityType.Active ? "abilityA" : "abilityP") + ability.Id;
            this.detailDescription.text = MLManager.GetString(mlDetail);

            this.currentAbilitySelected = ability;
            // The second argument is 1 for active abilities and 2 for passive ones.
            this.detailStats.text = skillStats.getStringStats(user.CurrentAvatar.Type, ability.Type == AbilityType.Active ? 1 : 2, ability.Id);
            // The avatar level is shown as the cost, the same amount ActivateAbility checks
            // against RemainingComputingPower.
            this.pcValue.text = user.CurrentAvatar.Level.ToString();

            activateToggle.isOn = user.CurrentAvatar.IsAbilityActivated(ability);
            activateToggle.GetComponentInChildren<Text>().text = activateToggle.isOn
                ? MLManager.GetString("enabled")
                : MLManager.GetString("disabled");

            // Added only after isOn has been set, so only later changes to the toggle reach
            // ActivateAbility.
            activateToggle.onValueChanged.AddListener(delegate (bool isOn) {
                ActivateAbility(isOn);
            });

            pageToggle.isOn = false;
        }

        /// <summary>
        /// On activation the ability goes into the first empty slot. On deactivation every slot is
        /// laid out again from the activated abilities in avatar list order, so the gap left by the
        /// removed ability closes and the scroll position is kept.
        /// </summary>
        public void UpdateAbilitySlot(Avatar.Ability ability) {
            var children = abilitySlotsList.GetComponentsInChildren<AbilitySlotItem>().OrderBy(x => x.transform.GetSiblingIndex()).ToArray();
            AbilitySlotItem abilityItem = null;

            if (ability.IsActivated) {
                SoundGUIManager.Instance.avatarSelectAbilitySound();

                // Only the first AbilitySlots slots are searched, although up to MaxAbilitySlots
                // may exist. If none is empty, no slot changes.
                for (int i = 0; i < user.CurrentAvatar.AbilitySlots; i++) {
                    if (children[i].Ability == null) {
                        abilityItem = children[i];
                        break;
                    }
                }

                if (abilityItem != null) {
                    abilityItem.Initialize(this, ability);
                }
            }
            else {
                StartCoroutine(InitializeAbilitySlots(false));
            }
        }

        /// <summary>
        /// true shows the stats page and labels it "2/2"; false shows the description and "1/2".
        /// </summary>
        public void NextDetail(bool next) {
            var text = pageToggle.GetComponentInChildren<Text>();

            if (next) {
                detailDescription.gameObject.SetActive(false);
                detailStats.gameObject.SetActive(true);
                text.text = "2/2";
            }
            else {
                detailDescription.gameObject.SetActive(true);
                detailStats.gameObject.SetActive(false);
                text.text = "1/2";
            }
        }

        public void ScrollToAbilityItem(Avatar.Ability ability) {
            var items = abilitiesList.GetComponentsInChildren<AbilityItem>();
            var item = items.Where(x => x.Ability == ability).FirstOrDefault();
            item.GetComponent<Toggle>().isOn = true;
            var scroll = abilitiesList.GetComponentInParent<ScrollRect>();
            // The cast avoids integer division. Example: sibling index 3 of 10 children gives 0.3,
            // and the target is 0.7, since 1 is the top of a vertical ScrollRect.
            float height = (float)item.transform.GetSiblingIndex() / scroll.content.transform.childCount;
            StartCoroutine(LerpScrollPosition(scroll, 1 - height, 1)); // Scroll to item
        }

        protected override void CustomInitialize() {
            if (this.skillStats == null) {
                this.skillStats = new SkillStats();
            }

            // The backups are taken before the coroutines start, so the QuickBattle deactivation
            // in InitializeAbilities is not recorded as the entry state.
            activatedAbilitiesBackup.AddRange(user.CurrentAvatar.Abilities
                .Where(x => x.IsActivated)
                .Select(x => x.Id).ToList());
            activatedPassiveAbilitiesBackup.AddRange(user.CurrentAvatar.PassiveAbilities
                .Where(x => x.IsActivated)
                .Select(x => x.Id).ToList());

            StartCoroutine(InitializeAbilities());
            StartCoroutine(InitializeAbilitySlots());
            InitDetailCanvas();
        }

        /// <summary>
        /// Brings the screen back to its default page and sprite and drops the state of this visit.
        /// Removing listeners stops later changes to the toggle from calling ActivateAbility.
        /// </summary>
        protected override void CustomFinalize() {
            this.currentAbilitySelected = null;
            pageToggle.isOn = false;
            pageToggle.image.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonNextPrevious");
            activatedAbilitiesBackup.Clear();
            activatedPassiveAbilitiesBackup.Clear();

            activateToggle.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// Assigns the shared sprites to every panel, button and line once, and creates the backup
        /// lists that CustomInitialize fills.
        /// </summary>
        void Awake() {
            user = UserManager.Instance;

            activatedAbilitiesBackup = new List<int>();
            activatedPassiveAbilitiesBackup = new List<int>();

            this.powerIcon.sprite = Utils.AssetBundles.ActivationButtonIcon;

            activateToggle.image.sprite = Utils.AssetBundles.Button01;
            ((Image)activateToggle.graphic).sprite = Utils.AssetBundles.Container01Highlight;

            activateButton.sprite = Utils.AssetBundles.Button01;
            activateButton.type = Image.Type.Sliced;

            abilitiesContainer.sprite = Utils.AssetBundles.Panel01;
            detailContainer.sprite = Utils.AssetBundles.Panel01;
            detailImageMask.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ContainerFieldF");
            pcIcon.sprite = Utils.AssetBundles.PCIcon;

            abilitySlotsContainer.sprite = Utils.AssetBundles.Panel01;

            var buttonNextPrevious = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonNextPrevious");
            pageToggle.image.sprite = buttonNextPrevious;
            ((Image)pageToggle.graphic).sprite = buttonNextPrevious;

            var lineSprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");
            this.topLine.sprite = lineSprite;
            this.bottomLine.sprite = lineSprite;

            Utils.AdjustImageType(this);
        }

        private void InstantiateAbilityItem(Avatar.Ability ability) {
            // Instantiate copies the template's active state, so the clone is switched on;
            // worldPositionStays false keeps its local layout inside the list.
            var instance = Instantiate(abilityItem);
            instance.gameObject.SetActive(true);
            instance.transform.SetParent(abilitiesList.transform, false);
            var item = instance.GetComponent<AbilityItem>();
            item.Initialize(this, ability);
        }

        private void InstantiateAbilitySlotItem(Avatar.Ability ability) {
            var instance = Instantiate(abilitySlotItem);
            instance.gameObject.SetActive(true);
            instance.transform.SetParent(abilitySlotsList.transform, false);
            var item = instance.GetComponent<AbilitySlotItem>();
            item.Initialize(this, ability);
        }

        /// <summary>
        /// If the existing items belong to an avatar of the same type, they are reused and updated
        /// in sibling order. Otherwise they are destroyed and one item is created per active
        /// ability, followed by the passive ones.
        /// </summary>
        private IEnumerator InitializeAbilities() {
            var currentAvatar = user.CurrentAvatar;

            var items = abilitiesList.GetComponentsInChildren<AbilityItem>().OrderBy(x => x.transform.GetSiblingIndex()).ToArray();
            var allAbilities = currentAvatar.Abilities.Concat(currentAvatar.PassiveAbilities).ToArray();
            if (items.Length > 0 && items[0].Ability.Owner.Type == currentAvatar.Type) {
                int i = 0;
                foreach (var item in items)
                    item.UpdateAbility(allAbilities[i++]);
            }
            else {
                foreach (var item in items)
                    Destroy(item.gameObject);
                // Destroy only takes effect at the end of the frame; detaching the children at
                // once keeps the old items out of the lookup of the first item below.
                abilitiesList.transform.DetachChildren();

                foreach (var ability in allAbilities)
                    InstantiateAbilityItem(ability);
            }

            AbilityItem firstItem = abilitiesList.GetComponentsInChildren<AbilityItem>()
                .OrderBy(x => x.transform.GetSiblingIndex()).ToArray()[0];
            currentAbilitySelected = firstItem.Ability;

            // While the QuickBattle guide runs, the first ability in the list is switched off.
            if (UserManager.Instance.activeGuide == Guide.QuickBattle && currentAbilitySelected.IsActivated) {
                user.CurrentAvatar.DeactivateAbility(currentAbilitySelected.Id);
            }

            // Delayed to the end of the frame so the new item's toggle and group are ready before
            // it is set.
            StartCoroutine(ActivateToggle(firstItem.GetComponent<Toggle>()));

            // The scroll is reset after a frame so the layout includes the new items.
            yield return new WaitForEndOfFrame();
            abilitiesList.GetComponentInParent<ScrollRect>().ScrollToTop();

            Initializing = false;
        }

        /// <summary>
        /// Every toggle in the group is turned off before this one is turned on, so only one stays
        /// selected; the toggle must belong to a group.
        /// </summary>
        private IEnumerator ActivateToggle(Toggle toggle) {
            yield return new WaitForEndOfFrame();
            toggle.group.SetAllTogglesOff();
            toggle.isOn = true;
        }

        /// <summary>
        /// Slots are reused only when the first slot holds an ability of the same avatar type; an
        /// empty first slot forces a rebuild with MaxAbilitySlots slots. Activated abilities beyond
        /// the slot count get no slot.
        /// </summary>
        private IEnumerator InitializeAbilitySlots(bool resetScrollPosition = true) {
            var currentAvatar = user.CurrentAvatar;

            var items = abilitySlotsList.GetComponentsInChildren<AbilitySlotItem>().OrderBy(x => x.transform.GetSiblingIndex()).ToArray();
            var activatedAbilities = currentAvatar.Abilities.Concat(currentAvatar.PassiveAbilities)
                .Where(x => x.IsActivated)
                .ToArray();
            if (items.Length > 0 && items[0].Ability != null && items[0].Ability.Owner.Type == currentAvatar.Type) {
                for (int i = 0; i < items.Length; i++) {
                    // Example: 2 activated abilities and 4 slots give slots 0 and 1 an ability and
                    // null for slots 2 and 3.
                    Avatar.Ability ability = i < activatedAbilities.Length ? activatedAbilities[i] : null;
                    items[i].Initialize(this, ability);
                }
            }
            else {
                foreach (var item in items)
                    Destroy(item.gameObject);
                abilitySlotsList.transform.DetachChildren();

                for (int i = 0; i < currentAvatar.MaxAbilitySlots; i++) {
                    Avatar.Ability ability = i < activatedAbilities.Length ? activatedAbilities[i] : null;
                    InstantiateAbilitySlotItem(ability);
                }
            }

            yield return new WaitForEndOfFrame();
            if (resetScrollPosition) {
                abilitySlotsList.GetComponentInParent<ScrollRect>().ScrollToTop();
            }
        }

        /// <summary>
        /// The description page starts visible and the stats are hidden. Setting pageToggle.isOn in
        /// UpdateDetailCanvas returns to that page when another ability is shown.
        /// </summary>
        private void InitDetailCanvas() {
            detailDescription.gameObject.SetActive(true);
            detailStats.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sends the avatar id plus one object per activated ability, with "tiha_id" for active
        /// ones and "thpa_id" for passive ones, to the "Menu" room. The spinner stays up until
        /// OnExtensionResponse hides it.
        /// </summary>
        private void SendChangesToServer() {
            Room room = Connection.GetRoomByName("Menu");
            ISFSObject sfsObject = new SFSObject();
            sfsObject.PutInt("avat_id", user.CurrentAvatar.Id);

            var habilidadesSFSArray = new SFSArray();

            foreach (var ability in user.CurrentAvatar.Abilities) {
                if (ability.IsActivated) {
                    var habilidadeSFSObject = new SFSObject();
                    habilidadeSFSObject.PutInt("tiha_id", ability.Id);
                    habilidadesSFSArray.AddSFSObject(habilidadeSFSObject);
                }
            }
            sfsObject.PutSFSArray("habilidades", habilidadesSFSArray);

            var passiveAbilitiesSFSArray = new SFSArray();

            foreach (var ability in user.CurrentAvatar.PassiveAbilities) {
                if (ability.IsActivated) {
                    var habilidadeSFSObject = new SFSObject();
                    habilidadeSFSObject.PutInt("thpa_id", ability.Id);
                    passiveAbilitiesSFSArray.AddSFSObject(habilidadeSFSObject);
                }
            }
            sfsObject.PutSFSArray("habilidades_pasivas", passiveAbilitiesSFSArray);

            ExtensionRequest extensionRequest = new ExtensionRequest("habilidades_update", sfsObject, room);

            ScreenManager.ShowSpinner();
            Connection.Send(extensionRequest);
        }

        /// <summary>
        /// Each frame moves from the current position toward the target by the fraction
        /// elapsed/time, which grows from 0 to 1. Example: with time 1, at 0.5 seconds it covers
        /// half of the distance left.
        /// </summary>
        private IEnumerator LerpScrollPosition(ScrollRect scroll, float to, float time) {
            float elapsedTime = 0;

            while (elapsedTime < time) {
                scroll.verticalNormalizedPosition = Mathf.Lerp(scroll.verticalNormalizedPosition, to, (elapsedTime / time));
                elapsedTime += Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Activation needs enough computing power first and then a free slot. Example: remaining
        /// power 5 at level 5 gives 0 and is allowed; level 6 gives -1 and shows a popup. Either
        /// failure sets the toggle back to off, which calls this method again with false.
        /// </summary>
        private void ActivateAbility(bool activate) {
            if (activate) {
                if (user.RemainingComputingPower - user.CurrentAvatar.Level >= 0) {
                    if (user.CurrentAvatar.FreeAbilitySlots > 0) {
                        if (currentAbilitySelected.Type == AbilityType.Active) {
                            user.CurrentAvatar.ActivateAbility(currentAbilitySelected.Id);
                        }
                        else {
                            user.CurrentAvatar.ActivatePassiveAbility(currentAbilitySelected.Id);
                        }

                        UpdateAbilitySlot(currentAbilitySelected);
                        activateToggle.GetComponentInChildren<Text>().text = MLManager.GetString("enabled");
                    }
                    else {
                        activateToggle.isOn = false;
                    }
                }
                else {
                    activateToggle.isOn = false;
                    var popUp = new PopUp.Builder(PopUpType.OneButton, "PopUp");
                    popUp.BuildGenericOneButtonPopUp(MLManager.GetString("notEnoughComputingPower"));
                }
            }
            else {
                if (currentAbilitySelected.Type == AbilityType.Active) {
                    user.CurrentAvatar.DeactivateAbility(currentAbilitySelected.Id);
                }
                else {
                    user.CurrentAvatar.DeactivatePassiveAbility(currentAbilitySelected.Id);
                }

                UpdateAbilitySlot(currentAbilitySelected);
                activateToggle.GetComponentInChildren<Text>().text = MLManager.GetString("disabled");
            }
        }
    }
}
